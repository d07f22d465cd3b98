/*
 * Groups a list of invitations with a virtual circuit instance, under the JSON names invitations
 * and virtualCircuitInstance.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace C9Automation.BackEndApis.Domain.Connection
{
    public class VirtualCircuitInvitation
    {
        [JsonProperty("invitations")]
        public List<Invitation> Invitations { get; set; }
        [JsonProperty("virtualCircuitInstance")]
        public VirtualCircuitInstance VirtualCircuitInstance { get; set; }
    }
}
