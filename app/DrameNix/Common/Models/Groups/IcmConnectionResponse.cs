/*
 * Response that pairs a list of intercom invitations with one virtual circuit.
 */
using System.Collections.Generic;

namespace DrameNix.Common.Models.Groups
{
    public class IcmConnectionResponse
    {
        public List<IntercomInvite> Invitations { get; set; }

        public VirtualCircuit VirtualCircuit { get; set; }
    }
}
