/*
 * Holds a user's email, work and mobile contact values as JSON properties, and offers Duplicate to
 * build a separate copy.
 */
using Newtonsoft.Json;

using C9Automation.Tools;
using C9Automation.BackEnd;

namespace C9Automation.BackEndApis.ManagementApi.Domain.User
{
    public class Contact: IDuplicatable<Contact>, global::C9Automation.BackEnd.IContact
    {
        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("work")]
        public string Work { get; set; }

        [JsonProperty("mobile")]
        public string Mobile { get; set; }

        public Contact Duplicate()
        {
            // A null field stays null in the copy because of the ?. operator. Others go through
            // the string Duplicate extension.
            return new Contact()
            {
                Email = Email?.Duplicate(),
                Work = Work?.Duplicate(),
                Mobile = Mobile?.Duplicate(),
            };
        }
    }

}
