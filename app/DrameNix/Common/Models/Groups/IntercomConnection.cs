/*
 * Intercom connection shape that adds peer-to-peer, invitation status, and member users and groups
 * to FirmConnectionsWithGroups, so the Map extension on that base type also accepts it.
 */
using System.Collections.Generic;

namespace DrameNix.Common.Models.Groups
{
    public class IntercomConnectionDto : FirmConnectionsWithGroups
    {
        public bool PeerToPeer { get; set; }

        public string InvitationStatus { get; set; }

        public List<IntercomConnectionUserDto> IntercomConnectionUsers { get; set; }

        public List<IntercomConnectionGroupDto> IntercomConnectionGroups { get; set; }
    }

    public class IntercomConnectionGroupDto
    {
        public string GroupName { get; set; }
    }

    public class IntercomConnectionUserDto
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }
    }
}
