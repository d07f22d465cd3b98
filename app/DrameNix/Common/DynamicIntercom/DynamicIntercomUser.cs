/*
 * Represents a dynamic intercom user for data binding and search results, deriving display text
 * from other properties as they are set. FirstName and LastName rebuild FullName, GroupNames
 * rebuilds the bracketed Groups string, and Status stamps or clears StatusUpdatedTime.
 * SetupPhoneNumber builds PhoneNumber from DialPlan and SbcIp, so those two must be assigned
 * before it is called.
 */
namespace DrameNix.Common.DynamicIntercom
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Components.CallHistory;
    using DialPadState;
    using Prism.Mvvm;
    using C9CallTypes.Intercom.Contracts.Services.UserService;

    public class DynamicIntercomUser : BindableBase, IDynamicIntercomUser, IDynamicIntercomUserStatus, ISearchResult
    {
        private DynamicIntercomUserStatus _status;
        private string _firstName;
        private string _lastName;
        private IList<string> _groupNames;
        private string _groups;
        private string _fullName;
        private string _userVersion;

        private string _email;
        public int Id { get; set; }
        public int UserId { get; set; }
        public string UserName { get; set; }

        public string Email
        {
            get { return this._email; }
            // The address is lowercased with the invariant culture on every set; a null value
            // stays null.
            set { this._email = value?.ToLower(CultureInfo.InvariantCulture); }
        }

        public DateTime? StatusUpdatedTime { get; set; }

        public string FullName
        {
            get { return this._fullName; }
            set { this.SetProperty(ref this._fullName, value); }
        }

        public string PhoneNumber { get; set; }

        public string FirstName
        {
            get { return _firstName; }
            set
            {
                SetProperty(ref _firstName, value);
                // FullName is rebuilt on each set of either name, so setting FirstName "Ann" while
                // LastName is still null gives "Ann " with a trailing space, because a null part
                // concatenates as empty.
                this.FullName = this.FirstName + " " + this.LastName;
            }
        }

        public string LastName
        {
            get { return _lastName; }
            set
            {
                SetProperty(ref _lastName, value);
                this.FullName = this.FirstName + " " + this.LastName;
            }
        }

        public IList<string> GroupNames
        {
            get { return _groupNames; }
            set
            {
                // SetProperty returns false when the same list reference is assigned again, and
                // then Groups is not rebuilt; a null list throws ArgumentNullException from Any().
                if (!SetProperty(ref _groupNames, value))
                {
                    return;
                }

                // For example, ["Sales", "Ops"] gives "(Sales, Ops)", and an empty list gives an
                // empty string.
                this.Groups = _groupNames.Any() ? "(" + string.Join(", ", _groupNames) + ")" : string.Empty;
            }
        }

        public string Groups
        {
            get { return _groups; }
            set { SetProperty(ref _groups, value); }
        }

        public DynamicIntercomUserStatus Status
        {
            get { return _status; }
            set
            {
                SetProperty(ref _status, value);

                // Error and Requesting clear the timestamp. Every other status records the current
                // local time, even when the assigned status equals the old one, because the result
                // of SetProperty is not checked.
                if (_status == DynamicIntercomUserStatus.Error ||
                    _status == DynamicIntercomUserStatus.Requesting)
                {
                    this.StatusUpdatedTime = null;
                }
                else
                {
                    this.StatusUpdatedTime = DateTime.Now;
                }
            }
        }

        public bool IsSipDynamicUser { get; set; }
        public string DialPlanRegion { get; set; }
        public string DialPlan { get; set; }
        public string SbcIp { get; set; }
        public string SbcAddress { get; set; }
        public void SetupPhoneNumber()
        {
            // The method only fills an empty number. For example, DialPlan "1001" with SbcIp "X"
            // gives "1001@X", and with no SbcIp it gives just "1001".
            if (string.IsNullOrEmpty(this.PhoneNumber))
            {
                this.PhoneNumber = string.IsNullOrEmpty(this.SbcIp)
                    ? this.DialPlan
                    : $"{this.DialPlan}@{this.SbcIp}";
            }
        }

        public int SortPriority { get { return 7; } }

        public string ResultHeader { get { return this.FullName; } }

        /// <summary>
        /// A SIP dynamic user is selectable whatever its status; any other user is selectable only
        /// when Available or DnD.
        /// </summary>
        public bool IsSelectable { get { return this.IsSipDynamicUser || (this.Status == DynamicIntercomUserStatus.Available || this.Status == DynamicIntercomUserStatus.DnD); } }

        public ICallHistoryEntry FromHistoryEntry { get; set; }

        public string UserVersion
        {
            get { return _userVersion; }
            set { this.SetProperty(ref this._userVersion, value); }
        }

        public string SocketId { get; set; }
    }
}
