/*
 * Has the same three contact values and JSON names as Contact, held as public fields with no copy
 * method.
 */
using Newtonsoft.Json;

using C9Automation.Tools;
using C9Automation.BackEnd;

namespace C9Automation.BackEndApis.ManagementApi.Domain.User
{
    public class ContactDto
    {
        [JsonProperty("email")]
        public string Email;

        [JsonProperty("work")]
        public string Work;

        [JsonProperty("mobile")]
        public string Mobile;
    }

}
