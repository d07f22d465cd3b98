/*
 * Wraps an intercom connection record as a bindable connection view model. The constructor passes
 * the record's mapped form to the base class and works out all display values once. Users and
 * groups become comma-joined name lists, the peer mode becomes a fixed label, and the SIP and
 * rejected states become flags.
 */
using DrameNix.Common.Models.Groups;
using System;
using System.Linq;

namespace QuabeVia.Components.Community
{
    public class IntercomConnectionViewModel : ConnectionViewModel
    {
        public static readonly string _p2pString = "Peer To Peer";
        public static readonly string _p2GroupString = "Peer To Group";
        public static readonly string SipIntercomLabel = "SIP Intercom";

        private readonly IntercomConnectionDto _connectionDto;

        public IntercomConnectionViewModel(IntercomConnectionDto connectionDto) : base(connectionDto.Map())
        {
            _connectionDto = connectionDto;
            IsPeerToPeer = connectionDto.PeerToPeer;
            // Each user is rendered as "First Last" and the names are joined with commas and no
            // space, so two users give "A B,C D".
            IntercomUsers = string.Join(",", connectionDto.IntercomConnectionUsers.Select(x => $"{x.FirstName} {x.LastName}"));
            IntercomGroups = string.Join(",", _connectionDto.IntercomConnectionGroups.Select(x => x.GroupName));
            IsP2P = connectionDto.PeerToPeer ? _p2pString : _p2GroupString;
            IsSip = connectionDto.ButtonLabel.Contains(SipIntercomLabel);
            // The invitation counts as ignored only when the status is non-null and equals
            // "rejected" in any letter case.
            IsIgnored = connectionDto.InvitationStatus != null &&
                        connectionDto.InvitationStatus.Equals("rejected", StringComparison.InvariantCultureIgnoreCase);
        }

        public override string FeFirmName => _connectionDto.FirmName;

        private string _intercomUsers;
        public string IntercomUsers { get => _intercomUsers; set => SetProperty(ref _intercomUsers, value); }

        public bool IsIgnored { get; private set; }

        public string IntercomGroups { get; private set; }

        public string IsP2P { get; private set; }

        public bool IsSip { get; private set; }
    }
}
