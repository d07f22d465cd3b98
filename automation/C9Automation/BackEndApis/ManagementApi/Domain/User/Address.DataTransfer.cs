/*
 * Holds a user's postal address as read from and written to JSON for the management API, and can
 * build a separate copy of itself through Duplicate.
 */
using Newtonsoft.Json;

using C9Automation.Tools;
using C9Automation.BackEnd;

namespace C9Automation.BackEndApis.ManagementApi.Domain.User
{
    public class Address : IDuplicatable<Address>, global::C9Automation.BackEnd.IAddress
    {
        [JsonProperty("street1")]
        public string Street1 { get; set; }

        [JsonProperty("street2")]
        public string Street2 { get; set; }

        [JsonProperty("city")]
        public string City { get; set; }

        [JsonProperty("state")]
        public string State { get; set; }

        [JsonProperty("zip")]
        public string Zip { get; set; }

        [JsonProperty("country")]
        public string Country { get; set; }

        public Address Duplicate()
        {
            // A null field stays null in the copy because of the ?. operator. Each non-null field
            // goes through the string Duplicate extension.
            return new Address()
            {
                Street1 = Street1?.Duplicate(),
                Street2 = Street2?.Duplicate(),
                City = City?.Duplicate(),
                State = State?.Duplicate(),
                Zip = Zip?.Duplicate(),
                Country = Country?.Duplicate(),
            };
        }
    }

}
