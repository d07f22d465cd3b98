/*
 * Presents one connection for display. Most properties pass straight through to the wrapped
 * Connection, the call type comes from its reference number, and flags follow from that call type.
 * One constructor takes a raw connection; the other takes an invitation and also copies its state.
 * Buttons holds the users on the connection. MyUsers and OtherUsers split those users by firm
 * name, and because they are computed, Refresh must be called after Buttons changes to recount
 * subscribers and notify both lists.
 */
using C9CallTypes.Pbx.Contracts;
using MineTra.Contracts;
using DrameNix.Common;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Models.Groups;
using DrameNix.Contracts.Pagination;
using QuabeVia.Components.ExtensionAppearances;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace QuabeVia.Components.Community
{
    public class ConnectionViewModel : BindableBase, IConnectionViewModel
    {
        private string _buttonLabel;
        private bool _canDelete;
        private bool _isActive;
        private ObservableCollection<IBtnInfo> _buttons;
        private bool _allowFloat;
        private int _subscriberCount;
        private IPage _page;
        private ConnectionState _state;

        public ConnectionViewModel(Connection connection)
        {
            Connection = connection;
            Buttons = new ObservableCollection<IBtnInfo>();
            ButtonLabel = Connection.ButtonLabel;

            // An external shout ring is a Hoot or HootIntercom whose firm differs from the far-end
            // firm. It is worked out once here, and a null call type gives false.
            IsExternalShoutRing = (CallType == MineTra.Contracts.CallType.Hoot || CallType == MineTra.Contracts.CallType.HootIntercom) && connection.FirmId != connection.FeFirmId;
        }

        public ConnectionViewModel(IInvitationConnection connection)
        {
            Connection = connection.Connection;
            Buttons = new ObservableCollection<IBtnInfo>();
            ButtonLabel = Connection.ButtonLabel;

            // This applies the same rule as the other constructor, to the invitation's connection.
            IsExternalShoutRing = (CallType == MineTra.Contracts.CallType.Hoot || CallType == MineTra.Contracts.CallType.HootIntercom) && Connection.FirmId != Connection.FeFirmId;
            State = connection.State;
        }

        public string C9RefNum => Connection.C9RefNum;

        public string GroupName => Connection.GroupName;

        public string FirmName => Connection.FirmName;

        public virtual string FeFirmName => Connection.FeFirmName;

        public string FeGroupName => Connection.FeGroupName;

        public int FeFirmId => Connection.FeFirmId;

        public bool IsPeerToPeer { get; set; }

        public IPage SelectedPage
        {
            get { return _page; }
            set { SetProperty(ref _page, value); }
        }

        public ConnectionState State
        {
            get { return _state; }
            set { SetProperty(ref _state, value); }
        }

        public int Subscribers => Connection.Subscribers;

        public bool Linkable => Connection.Linkable;

        public string ButtonLabel
        {
            get { return _buttonLabel; }
            set { SetProperty(ref _buttonLabel, value); }
        }

        /// <summary>
        /// The provision date is converted to local time on each read.
        /// </summary>
        public DateTime CreatedOn => Connection.ProvisionDate.ToLocalTime();

        public string CreatedBy => Connection.CreatedByFirst + " " + Connection.CreatedByLast;

        /// <summary>
        /// This is computed on every read and may be null. The equality checks below are then
        /// false.
        /// </summary>
        public CallType? CallType => CallButtonTypes.GetCallType(Connection.C9RefNum);

        /// <summary>
        /// Returns an empty string when there is no call type.
        /// </summary>
        public string ConnectionType
        {
            get
            {
                if (!CallType.HasValue)
                {
                    return string.Empty;
                }

                return CallButtonTypes.ConnectionType(CallType.Value);
            }
        }

        /// <summary>
        /// A connection is internal when both ends are in the same group.
        /// </summary>
        public bool IsInternal => Connection.GroupId == Connection.FeGroupId;

        public Connection Connection { get; }

        public bool IsActive
        {
            get { return _isActive; }
            set { SetProperty(ref _isActive, value); }
        }
        public bool IsIntercom => CallType == MineTra.Contracts.CallType.Intercom;

        public bool IsTvAudio => CallType == MineTra.Contracts.CallType.TvAudio;

        /// <summary>
        /// This is true for every other type, including a null call type, since all three
        /// comparisons are then false.
        /// </summary>
        public bool ShowFarendGroup => !(CallType == MineTra.Contracts.CallType.Intercom || CallType == MineTra.Contracts.CallType.AudioBroadcast || CallType == MineTra.Contracts.CallType.TvAudio);

        public bool IsNonMultiCastHoot => CallType == MineTra.Contracts.CallType.AudioBroadcast;

        public int InviteId => Connection.InviteId;

        public bool AllowFloat
        {
            get { return _allowFloat; }
            set { SetProperty(ref _allowFloat, value); }
        }

        public virtual IInvitationConnection ToInvitationConnection()
        {
            // This passes null as the second argument, and derived classes may override it.
            return new InvitationConnection(Connection, null);
        }

        public bool CanDelete
        {
            get { return _canDelete; }
            set { SetProperty(ref _canDelete, value); }
        }

        public ObservableCollection<IBtnInfo> Buttons
        {
            get { return _buttons; }
            set { SetProperty(ref _buttons, value); }
        }

        public virtual IEnumerable<string> MyUsers
        {
            get
            {
                // An intercom lists every button's user. Otherwise, only buttons whose Name equals
                // FirmName count, compared case-sensitively.
                if (IsIntercom)
                {
                    return Buttons.Select(x => x.FirstName + " " + x.LastName);
                }
                else
                {
                    return Buttons.Where(x => x.Name.Equals(FirmName)).Select(x => x.FirstName + " " + x.LastName);
                }
            }
        }

        public int SubscriberCount
        {
            get { return _subscriberCount; }
            // The setter is private, so only Refresh changes the count.
            private set
            {
                SetProperty(ref _subscriberCount, value);
            }
        }

        /// <summary>
        /// When FirmName equals FeFirmName, the same users appear here and in MyUsers.
        /// </summary>
        public IEnumerable<string> OtherUsers => Buttons.Where(x => x.Name.Equals(FeFirmName)).Select(x => x.FirstName + " " + x.LastName);

        public bool IsExternalShoutRing { get; set; }

        public void Refresh()
        {
            // For example, an intercom with 4 buttons gives 4. Otherwise, 3 own-firm buttons, 2
            // far-end buttons and 1 unrelated button give 5.
            SubscriberCount = IsIntercom ? Buttons.Count() : Buttons.Count(x => x.Name.Equals(FirmName) || x.Name.Equals(FeFirmName));
            RaisePropertyChanged(nameof(MyUsers));
            RaisePropertyChanged(nameof(OtherUsers));
        }

        /// <summary>
        /// Strips the user's own name from the label, matching without regard to case and trying
        /// four patterns in order. For "Ann Lee" and the label "Ann Lee to Bob Ray", the first
        /// pattern matches and Remove(0, 10) plus Trim gives "Bob Ray". For "Bob Ray to Ann Lee"
        /// (18 characters), the third pattern removes 10 characters from index 8. If nothing
        /// matches, the label comes back unchanged.
        /// </summary>
        private string CreateLabelForP2PConnection(string userFirstName, string userLastName)
        {
            string fullName = userFirstName + " " + userLastName;
            string noSpaceFullName = fullName.Replace(" ", "");

            var labelFromConnection = Connection.ButtonLabel;

            if (Connection.ButtonLabel.ToUpperInvariant().Contains((fullName + " to").ToUpperInvariant()))
            {
                // The cut starts at the beginning of the label, sized to the name plus " to".
                labelFromConnection = Connection.ButtonLabel.Remove(0, fullName.Length + 3).Trim();
            }
            else if (Connection.ButtonLabel.ToUpperInvariant().Contains((noSpaceFullName + "to").ToUpperInvariant()))
            {
                labelFromConnection = Connection.ButtonLabel.Remove(0, noSpaceFullName.Length + 2).Trim();
            }
            else if (Connection.ButtonLabel.ToUpperInvariant().Contains(("to " + fullName).ToUpperInvariant()))
            {
                // The cut is taken from the end of the label, sized to " to" plus the name.
                labelFromConnection = Connection.ButtonLabel.Remove(Connection.ButtonLabel.Length - (fullName.Length + 3), fullName.Length + 3).Trim();
            }
            else if (Connection.ButtonLabel.ToUpperInvariant().Contains(("to" + noSpaceFullName).ToUpperInvariant()))
            {
                labelFromConnection = Connection.ButtonLabel.Remove(Connection.ButtonLabel.Length - (noSpaceFullName.Length + 2), noSpaceFullName.Length + 2).Trim();
            }

            return labelFromConnection;
        }
    }
}
