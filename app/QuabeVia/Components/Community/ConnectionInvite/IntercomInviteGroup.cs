/*
 * Plain data holder for an invite group: its id, name, an internal-visibility flag and its member
 * list.
 */
using System.Collections.Generic;

namespace QuabeVia.Components.Community.ConnectionInvite
{
    public class IntercomInviteGroup
    {
        public int Id { get; set; }
        public string GroupName { get; set; }
        public bool VisibleInternal { get; set; }
        public List<IntercomInviteMember> Users { get; set; }
    }
}
