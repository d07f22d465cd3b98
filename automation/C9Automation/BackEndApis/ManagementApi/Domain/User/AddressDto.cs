/*
 * Has the same six address fields and JSON names as Address, but as public fields with no copy
 * method, so both produce the same JSON keys.
 */
using Newtonsoft.Json;

using C9Automation.Tools;
using C9Automation.BackEnd;

namespace C9Automation.BackEndApis.ManagementApi.Domain.User
{
    public class AddressDto
    {
        [JsonProperty("street1")]
        public string Street1;

        [JsonProperty("street2")]
        public string Street2;

        [JsonProperty("city")]
        public string City;

        [JsonProperty("state")]
        public string State;

        [JsonProperty("zip")]
        public string Zip;

        [JsonProperty("country")]
        public string Country;
    }

}
