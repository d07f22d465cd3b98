/*
 * Converts text values from fixture data into the numbers and enum values that the back-end models
 * use.
 */
using C9Automation.BackEndApis.Domain.User;
using System;

namespace C9Automation.TestFixtures
{
    public static class Extensions
    {
        public static int ToPrivacyInt(this string text)
        {
            // Exact, case-sensitive match; empty text and "disabled" both give 0.
            return text switch
            {
                "" => 0,
                "disabled" => 0,
                "defaultOff" => 1,
                "defaultOn" => 2,
                _ => throw new Exception(text + " is not a valid privacy value."),
            };
        }

        public static DialToneProducts ToDialToneProduct(this string text)
        {
            // Upper-cases and strips spaces first, so "Cloud Dial Tone" becomes CLOUDDIALTONE and
            // maps to CloudDialTone.
            switch (text.ToUpper().Replace(" ", "").Trim())
            {
                case "FEATUREDISABLED": return DialToneProducts.FeatureDisabled;
                case "CLOUDDIALTONE": return DialToneProducts.CloudDialTone;
                case "CLICKTOCALL": return DialToneProducts.ClickToCall;
                default: throw new Exception(text + " is not a valid DialToneProducts.");
            }
        }

    }
}
