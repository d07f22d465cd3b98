/*
 * Wraps one connection record for display. Most properties read straight through to the record.
 * The label, state, page, active, float and delete flags and the button list are held here and
 * raise change notifications. The call type is parsed from the record's reference number on each
 * read and drives the intercom, app-audio and hoot flags. Callers fill Buttons and then call
 * Refresh, which recounts subscribers and tells bindings that the computed user lists changed.
 */
namespace QuabeVia.Components.Community
{
    using MineTra.Contracts;
    using DrameNix.Common;
    using DrameNix.Common.Components.Pagination;
    using DrameNix.Common.DialPadState;
    using DrameNix.Common.Models.Groups;
    using Prism.Mvvm;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    public class ConnectionViewModel : BindableBase, IConnectionViewModel
    {
        private string _buttonLabel;

        private bool _canDelete;

        private bool _isActive;

        private ObservableCollection<BtnInfo> _buttons;

        private bool _allowFloat;

        private int _subscriberCount;

        private IPage _page; /*current page placing this connection*/

        private ConnectionState _state;

        /// <summary>
        /// The label is copied once from the record, so later edits to ButtonLabel here do not
        /// reach the record, and later record changes are not picked up. Buttons starts empty.
        /// </summary>
        public ConnectionViewModel(Connection connection)
        {
            Connection = connection;
            Buttons = new ObservableCollection<BtnInfo>();
            ButtonLabel = Connection.ButtonLabel;
        }

        /// <inheritdoc />
        public string C9RefNum => Connection.C9RefNum;

        /// <inheritdoc />
        public string GroupName => Connection.GroupName;

        /// <inheritdoc />
        public string FirmName => Connection.FirmName;

        /// <inheritdoc />
        public virtual string FeFirmName => Connection.FeFirmName;

        /// <inheritdoc />
        public string FeGroupName => Connection.FeGroupName;

        /// <inheritdoc />
        public string UserList => string.Empty;

        /// <inheritdoc />
        public string Groups => string.Empty;

        /// <inheritdoc />
        public bool IsPeerToPeer { get; set; }

        /// <inheritdoc />
        public IPage SelectedPage
        {
            get => _page;
            set => SetProperty(ref _page, value);
        }

        /// <inheritdoc />
        public ConnectionState State
        {
            get => _state;
            set => SetProperty(ref _state, value);
        }

        /// <inheritdoc />
        public int Subscribers => Connection.Subscribers;

        /// <inheritdoc />
        public bool Linkable => Connection.Linkable;

        /// <inheritdoc />
        public string ButtonLabel
        {
            get => _buttonLabel;
            set => SetProperty(ref _buttonLabel, value);
        }

        /// <inheritdoc />
        public DateTime CreatedOn { get => Connection.ProvisionDate.ToLocalTime(); }

        /// <inheritdoc />
        public string CreatedBy => Connection.CreatedByFirst + " " + Connection.CreatedByLast;

        /// <summary>Gets the type of the call.</summary>
        /// <value>The type of the call.</value>
        public CallType? CallType
        {
            // Looked up from C9RefNum on every access rather than cached. The result is nullable,
            // and a null result makes ConnectionType an empty string.
            get { return DrameNix.Common.CallButtonTypes.GetCallType(Connection.C9RefNum); }
        }

        /// <inheritdoc />
        public string ConnectionType => CallType == null ? string.Empty : DrameNix.Common.CallButtonTypes.ConnectionType(CallType.Value);

        /// <inheritdoc />
        public bool IsInternal => Connection.GroupId == Connection.FeGroupId;

        /// <inheritdoc />
        public Connection Connection { get; }

        /// <inheritdoc />
        public bool IsActive
        {
            get => _isActive;
            set => SetProperty(ref _isActive, value);
        }

        /// <inheritdoc />
        public bool IsIntercom => CallType == MineTra.Contracts.CallType.IntercomAudio;

        /// <inheritdoc />
        public bool IsTvAudio => CallType == MineTra.Contracts.CallType.AppAudio;

        /// <inheritdoc />
        public bool ShowFarendGroup
            => CallType != MineTra.Contracts.CallType.IntercomAudio
               && CallType != MineTra.Contracts.CallType.HootAudio
               && CallType != MineTra.Contracts.CallType.AppAudio;

        /// <inheritdoc />
        public bool IsNonMultiCastHoot => CallType == MineTra.Contracts.CallType.HootAudio;

        /// <inheritdoc />
        public int InviteId => Connection.InviteId;

        /// <inheritdoc />
        /// <summary>Gets a value indicating whether a incoming call can use this button and duplicate it to the center.</summary>
        /// <value>
        /// <c>true</c> if this instance is not shoutdown; otherwise, <c>false</c>.</value>
        public bool AllowFloat
        {
            get => _allowFloat;
            set => SetProperty(ref _allowFloat, value);
        }

        /// <inheritdoc />
        public bool CanDelete
        {
            get => _canDelete;
            set => SetProperty(ref _canDelete, value);
        }

        /// <inheritdoc />
        public ObservableCollection<BtnInfo> Buttons
        {
            get => _buttons;
            set => SetProperty(ref _buttons, value);
        }

        public virtual IEnumerable<string> MyUsers
        {
            get
            {
                // For non-intercom connections, only buttons whose Name matches this side's firm
                // count as local users; an intercom connection treats every button as local.
                if (!IsIntercom)
                {
                    // string.Equals here is ordinal and case-sensitive, so a button whose firm
                    // name differs only in case is not counted.
                    return Buttons.Where(x => x.Name.Equals(FirmName)).Select(x => x.FirstName + " " + x.LastName);
                }

                return Buttons.Select(x => x.FirstName + " " + x.LastName);
            }
        }

        /// <inheritdoc />
        public int SubscriberCount
        {
            get => _subscriberCount;
            // Only Refresh sets this, so the count stays stale after Buttons changes until Refresh
            // runs.
            private set => SetProperty(ref _subscriberCount, value);
        }

        /// <inheritdoc />
        public IEnumerable<string> OtherUsers
            => Buttons.Where(x => x.Name.Equals(FeFirmName)).Select(x => x.FirstName + " " + x.LastName);

        /// <inheritdoc />
        public void Refresh()
        {
            // Example: an intercom with 4 buttons counts 4. A non-intercom with one button each
            // for FirmName, FeFirmName and a third firm counts 2, since buttons of any other firm
            // are left out.
            SubscriberCount = IsIntercom
                                  ? Buttons.Count()
                                  : Buttons.Count(x => x.Name.Equals(FirmName) || x.Name.Equals(FeFirmName));
            // MyUsers and OtherUsers are computed on read and have no setter, so bindings see new
            // lists only through these explicit notifications.
            RaisePropertyChanged(nameof(MyUsers));
            RaisePropertyChanged(nameof(OtherUsers));
        }

        /// <summary>
        /// Strips the given user's name and the joining word "to" from the record's label. It tries
        /// four patterns in order: name then " to", unspaced name then "to", "to " then name, and
        /// "to" then unspaced name. Matching ignores case, and Contains finds a pattern anywhere in
        /// the label. The removal, however, is counted from the start for the first two patterns
        /// and from the end for the last two.
        /// </summary>
        private string CreateLabelForP2PConnection(string userFirstName, string userLastName)
        {
            var userName = userFirstName + " " + userLastName;
            var userNameWithoutSpace = userName.Replace(" ", string.Empty);
            var buttonLabel = Connection.ButtonLabel;

            if (Connection.ButtonLabel.ToUpperInvariant().Contains((userName + " to").ToUpperInvariant()))
            {
                // Example: label "Ann Lee to Bob Ray" with user Ann Lee contains "ANN LEE TO", so
                // 7 + 3 = 10 leading characters are removed and trimming leaves "Bob Ray".
                buttonLabel = Connection.ButtonLabel.Remove(0, userName.Length + 3).Trim();
            }
            else if (Connection.ButtonLabel.ToUpperInvariant().Contains((userNameWithoutSpace + "to").ToUpperInvariant()))
            {
                // The length grows by two, not three, because the joined pattern has no space:
                // "AnnLeetoBobRay" loses its first 6 + 2 = 8 characters, leaving "BobRay".
                buttonLabel = Connection.ButtonLabel.Remove(0, userNameWithoutSpace.Length + 2).Trim();
            }
            else if (Connection.ButtonLabel.ToUpperInvariant().Contains(("to " + userName).ToUpperInvariant()))
            {
                // Example: "Bob Ray to Ann Lee" has length 18, so 10 characters are removed
                // starting at index 8, and trimming the trailing space leaves "Bob Ray".
                buttonLabel = Connection.ButtonLabel.Remove(Connection.ButtonLabel.Length - (userName.Length + 3), userName.Length + 3).Trim();
            }
            else if (Connection.ButtonLabel.ToUpperInvariant().Contains(("to" + userNameWithoutSpace).ToUpperInvariant()))
            {
                buttonLabel = Connection.ButtonLabel.Remove(Connection.ButtonLabel.Length - (userNameWithoutSpace.Length + 2), userNameWithoutSpace.Length + 2).Trim();
            }

            // When no pattern matches, the record's label is returned unchanged.
            return buttonLabel;
        }
    }
}
