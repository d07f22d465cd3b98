/*
 * Holds the data shapes for intercom connections, invitations and outgoing invites, plus a
 * connection view model that can be built in two ways: from a raw connection DTO or from an
 * `IInvitationConnection`. The DTO constructor derives the display fields itself. The other
 * constructor copies them from the connection's stored `IntercomInvitationData`.
 * `ToInvitationConnection` packs those fields back into a new `IntercomInvitationData`, which the
 * second constructor can later read back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C9CallTypes.Intercom.Wpf.IntercomInvite;
using DrameNix.Common.Community;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Models.Groups;
using QuabeVia.Components.Community;

namespace C9CallTypes.Intercom.Wpf.Community
{
    public class IcmConnectionResponse
    {
        public VirtualCircuit VirtualCircuit { get; set; }
        public List<IntercomInvite> Invitations { get; set; }
    }

    public class IntercomInvite
    {
        public IntercomInvite()
        {

        }

        public int Id { get; set; }
        public int VcInst { get; set; }
        public string CreatedDate { get; set; }
        public string ButtonLabel { get; set; }
        public string C9RefNum { get; set; }
        public string CreatedByFirst { get; set; }
        public string CreatedByLast { get; set; }
        public int VcId { get; set; }

        /// <summary>
        /// Status strings; the DTO constructor compares against the literal "rejected"
        /// case-insensitively rather than using `Rejected`.
        /// </summary>
        public const string Invited = "invited";
        public const string Rejected = "rejected";
        public const string Accepted = "accepted";

        /// <summary>
        /// Joins the sender names with one space, so "Ann" and "Lee" give "Ann Lee".
        /// </summary>
        public static string P2PDefaultInvitePattern(string senderFirst, string senderLast)
        {
            return $"{senderFirst} {senderLast}";
        }
    }

    public class OutgoingIntercomInvitation
    {
        public OutgoingIntercomInvitation()
        {
            // Outgoing invitations default to the "iCM" type; callers may overwrite it through the
            // setter.
            VcType = "iCM";
        }

        public List<IIntercomInviteItem> Invitees { get; set; }
        public string FromLabel { get; set; }
        public string ToLabel { get; set; }
        public DrameNix.Contracts.Pagination.IPage Page { get; set; }
        public string VcType { get; set; }
        public bool IsPeerToPeer { get; set; }
    }

    public class IntercomConnectionViewModel : ConnectionViewModel
    {
        private string _intercomUsers;

        public IntercomConnectionViewModel(IntercomConnectionDto connectionDto)
            : base(connectionDto.Map())
        {
            IsPeerToPeer = connectionDto.PeerToPeer;
            // Names are joined with a comma and no space, such as "Ann Lee,Bo Kim"; an empty user
            // list gives an empty string.
            IntercomUsers = string.Join(",", connectionDto.IntercomConnectionUsers.Select(x => $"{x.FirstName} {x.LastName}"));
            IntercomGroups = string.Join(",", connectionDto.IntercomConnectionGroups.Select(x => $"{x.GroupName}"));
            // `IsP2P` is a display string chosen from two constants, separate from the boolean
            // `IsPeerToPeer`.
            IsP2P = connectionDto.PeerToPeer ? IntercomInvitationData._p2pString : IntercomInvitationData._p2GroupString;
            // Case-sensitive substring check on the button label.
            IsSip = connectionDto.ButtonLabel.Contains(IntercomInvitationData.SipIntercomLabel);
            // A connection with no invitation status counts as ignored, just like a rejected one.
            IsIgnored = connectionDto.InvitationStatus == null || connectionDto.InvitationStatus.Equals("rejected", StringComparison.InvariantCultureIgnoreCase);
            FeFirmName = connectionDto.FirmName;
        }

        public IntercomConnectionViewModel(IInvitationConnection connection)
            : base(connection)
        {
            // Fails before any field is copied, because every derived property below is read from
            // this data.
            if (connection.IntercomInvitationData == null)
            {
                throw new ArgumentNullException(nameof(IntercomInvitationData));
            }

            IsPeerToPeer = connection.IsPeerToPeer;
            IntercomUsers = connection.IntercomInvitationData.IntercomUsers;
            IntercomGroups = connection.IntercomInvitationData.IntercomGroups;
            IsP2P = connection.IntercomInvitationData.IsP2P;
            IsSip = connection.IntercomInvitationData.IsSip;
            IsIgnored = connection.IntercomInvitationData.IsIgnored;
            FeFirmName = connection.IntercomInvitationData.FeFirmName;
        }

        /// <summary>
        /// Only this property is set through `SetProperty`; the others are assigned only in the
        /// constructors.
        /// </summary>
        public string IntercomUsers
        {
            get => _intercomUsers;
            set => SetProperty(ref _intercomUsers, value);
        }

        public bool IsIgnored { get; private set; }
        public string IntercomGroups { get; private set; }
        public string IsP2P { get; private set; }
        public bool IsSip { get; private set; }

        public override string FeFirmName { get; }

        public override IInvitationConnection ToInvitationConnection()
        {
            // Carries every derived field so the second constructor can rebuild an equal view
            // model.
            return new InvitationConnection(Connection,
                new IntercomInvitationData(IsPeerToPeer, IntercomUsers, IntercomGroups, IsP2P, IsSip, IsIgnored, FeFirmName));
        }
    }
}
