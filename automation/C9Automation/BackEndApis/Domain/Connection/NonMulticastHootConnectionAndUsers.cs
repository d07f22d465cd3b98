/*
 * Adds a firm name and the invited user list to the fields of NonMulticastHootConnection. It is
 * the element type of NonMulticastHootConnectionsSearchView.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace C9Automation.BackEndApis.Domain.Connection
{

    public class NonMulticastHootConnectionAndUsers : NonMulticastHootConnection
    {
        [JsonProperty("firmName")]
        public string FirmName { get; set; }

        [JsonProperty("invitedUsers")]
        public List<NonMulticastHootConnectionUserInfo> InvitedUsers { get; set; }
    }
}
