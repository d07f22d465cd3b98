/*
 * Maps product code strings to ProductType values through an extension method on string.
 */
using System;

namespace C9Automation.BackEndApis.Domain.User
{
    public static class ProductTypeExtensions
    {
        public static ProductType ToProductType(this string text)
        {
            // Matching is exact and case-sensitive: "TRADER_AMB" gives Ambient, but "trader_amb"
            // or null falls to default and throws.
            switch (text)
            {
                case "TRADER_ENT":
                    return ProductType.Enterprise;
                case "TRADER_INT":
                    return ProductType.Intercom;
                case "TRADER_AMB":
                    return ProductType.Ambient;
                case "TRADER_PRO":
                    return ProductType.Professional;
                default:
                    throw new Exception($"Unknown product type: {text}");
            }
        }
    }
}
