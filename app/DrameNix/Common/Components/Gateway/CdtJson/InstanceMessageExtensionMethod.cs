/*
 * Turns any IInstanceMessage into compact single-line JSON with Newtonsoft.
 */
using Newtonsoft.Json;
using Formatting = Newtonsoft.Json.Formatting;

namespace DrameNix.Common.Components.Gateway.CdtJson
{
    public static class InstanceMessageExtensionMethod
    {
        public static string ToJson(this IInstanceMessage message)
        {
            // New settings are built on each call. A property without an explicit JsonProperty
            // name would be camel-cased; explicit names are written as given.
            var settings = new JsonSerializerSettings
            {

                ContractResolver = new Newtonsoft.Json.Serialization.DefaultContractResolver { NamingStrategy = new Newtonsoft.Json.Serialization.CamelCaseNamingStrategy() },
                Formatting = Formatting.None
            };
            return JsonConvert.SerializeObject(message, settings);
        }
    }
}
