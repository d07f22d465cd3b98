/*
 * Serializes a message's runtime type to single-line JSON with camelCase names, so a property
 * BodyText is written as "bodyText".
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace DrameNix.Common.Components.Gateway.InstantMessage
{
    public static class InstantMessageExtensionMethod
    {
        public static string ToJson(this IInstantMessage message) => JsonConvert.SerializeObject(message, new JsonSerializerSettings { ContractResolver = new DefaultContractResolver { NamingStrategy = new CamelCaseNamingStrategy() }, Formatting = Formatting.None });
    }
}
