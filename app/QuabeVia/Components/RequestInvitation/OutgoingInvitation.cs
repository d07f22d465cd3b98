/*
 * Plain data holders describing an outgoing invitation. One describes a single target firm and
 * group, and the other an intercom invite to a list of invitees. Neither class checks its values.
 */
using System.Collections.Generic;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using QuabeVia.Components.Community;
using QuabeVia.Components.Community.ConnectionInvite;

namespace QuabeVia.Components.RequestInvitation
{
    public class OutgoingInvitation
    {
        public bool IsInternal { get; set; }
        public UserInfo UserInfo { get; set; }
        public string FromGroupName { get; set; }
        public string FromLabel { get; set; }
        public int ToFirmId { get; set; }
        public int ToGroupId { get; set; }
        public string ToLabel { get; set; }
        public string VcType { get; set; }
        public IPage Page { get; set; }
        public int FromGroupId { get; set; }
    }

    public class OutgoingIntercomInvitation
    {
        public OutgoingIntercomInvitation()
        {
            // Every new intercom invitation starts with this VcType, and callers can still
            // overwrite it through the setter.
            VcType = "iCM";
        }
        /// <summary>
        /// Not initialised here, so Invitees stays null until a caller assigns a list.
        /// </summary>
        public List<IIntercomInviteItem> Invitees { get; set; }

        public string FromLabel { get; set; }

        public string ToLabel { get; set; }

        public IPage Page { get; set; }
        
        public string VcType { get; set; }
        
        public bool IsPeerToPeer { get; set; }

    }
}
