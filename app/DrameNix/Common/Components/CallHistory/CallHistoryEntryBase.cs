/*
 * Base view model for one call history entry that turns raw call data into display text and button
 * visibility. Setters chain into each other: CallType drives RedialVisibility, ButtonLabel drives
 * DisplayLabel and CallerIdInfo, and Callers drives DisplayCallers. EndTime, IsMissed, IsFailed,
 * IsBusy and CallHistoryState all write Duration, so the order in which callers set properties
 * decides the result. Equality uses CallType, ButtonLabel and StartTime, and MaxDisplayCallers is
 * static, shared by every entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using Prism.Mvvm;

namespace DrameNix.Common.Components.CallHistory
{
    
   public abstract class CallHistoryEntryBase : BindableBase, ICallHistoryEntry
    {
        /// <summary>
        /// Static, so SetMaxDisplayCallers changes the limit for every entry; ManageCallers keeps
        /// at most this many callers for non-dynamic entries, and the Callers setter appends an
        /// ellipsis once the count reaches it.
        /// </summary>
        static int MaxDisplayCallers =   2;
        protected const string AdhocIntercomCallHistoryLabelText = "Dynamic Intercom";
        protected const string CallInProgress = "Call in progress";
        protected const string MissedCallText = "Missed Call";
        protected const string FailedCallText = "Call Failed";
        protected const string BusyCallText = "Line Busy";
        private string _buttonLabel;
        private string _displayCallers;
        private List<string> _callers;
        private DateTime _startTime;
        private DateTime? _endTime;
        private string _duration;
        private bool _isOutgoing;
        private bool _isFailed;
        private bool _isBusy;
        private bool _isMissed;
        private CallType _callType;
        private bool _showFavorite;
        private string _preferredNumber;
        private string _extensionNumber;
        private CallHistoryStates _callHistoryState;
        private IEnumerable<string> _adhocIcmUsers;
        private bool _redialVisibility;
        private string _calleridInfo;
        private string _displayLabel;
        private bool _isDynamicIntercom;
        private bool _isSIPDIntercom;
        private bool _isSpeedDial;
        private bool _cdtEntryCanBeMissed;
        private IList<Session> _participants;
        private Guid _automationId;
        
        /// <summary>
        /// Starts with an empty Callers list so ManageCallers can union into it, and Duration reads
        /// Call in progress until EndTime or a missed, failed or busy flag replaces it.
        /// </summary>
        protected CallHistoryEntryBase()
        {
            Callers = new List<string>();
            Duration = CallInProgress;
            WasActive = false;
        }

        /// <summary>
        /// XOR of an int with a nullable int is null when ButtonLabel is null, so such entries hash
        /// by StartTime instead; entries that are equal share CallType, ButtonLabel and StartTime
        /// and so get the same hash either way.
        /// </summary>
        public override int GetHashCode()
        {
            return (CallType.GetHashCode() ^ ButtonLabel?.GetHashCode()) ?? StartTime.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (!(obj is CallHistoryEntryBase other))
                return false;
            return CallType == other.CallType && ButtonLabel == other.ButtonLabel && StartTime == other.StartTime;
        }

        public abstract bool CanAdd { get; set; }
        /// <summary>
        /// Created on first read and then kept, so each entry reports one stable Guid for its
        /// lifetime.
        /// </summary>
        public Guid AutomationId
        {
            get
            {
                if (_automationId == default(Guid))
                {
                    _automationId = Guid.NewGuid();
                }
                return _automationId;
            }
        }
        public string UniqueId { get; set; }

        public bool WasActive { get; set; }

        /// <summary>
        /// RedialVisibility is recomputed only when the call type changes and reads IsSIPDIntercom
        /// at that moment, so IsSIPDIntercom must be set first for it to count.
        /// </summary>
        public virtual CallType CallType
        {
            get { return _callType; }
            set
            {
                if (SetProperty(ref _callType, value))
                {
                    RedialVisibility = _callType == CallType.OutgoingPlaceCall || _callType == CallType.GroupBroadcast || IsSIPDIntercom;
                }
            }
        }

        public string DisplayLabel
        {
            get { return _displayLabel; }
            set
            {
                // A change to Conference on an outgoing place call hides redial and favorite,
                // which needs CallType set beforehand.
                if (SetProperty(ref _displayLabel, value))
                {
                    if (CallType == CallType.OutgoingPlaceCall)
                    {
                        if (value == "Conference")
                        {
                            RedialVisibility = false;
                            ShowFavorite = false;
                        }
                    }
                    RaisePropertyChanged();
                }
            }
        }

        public string ButtonLabel
        {
            get { return _buttonLabel; }
            set
            {
                // For Pbx and GroupBroadcast calls the label is stored but DisplayLabel and
                // CallerIdInfo are left alone. Otherwise DisplayLabel shows Dynamic Intercom for a
                // dynamic-intercom conference host and the label itself for everything else.
                // CallType and IsDynamicIntercom must therefore be set before ButtonLabel.
                if (SetProperty(ref _buttonLabel, value))
                {
                    switch (CallType)
                    {
                        case CallType.Pbx:
                        case CallType.GroupBroadcast:
                            return;
                    }
                    DisplayLabel = CallType == CallType.ConferenceHost && IsDynamicIntercom ? AdhocIntercomCallHistoryLabelText : ButtonLabel;
                    CallerIdInfo = ButtonLabel;
                }
            }
        }

        public List<string> Callers
        {
            get { return _callers; }
            set
            {
                // DisplayCallers is rebuilt only when a different list instance is assigned;
                // changing the current list in place does not refresh it. Dynamic intercom entries
                // join names with commas, and others put one name per line with an ellipsis once
                // the count reaches MaxDisplayCallers: with the limit at 2, A and B give two lines
                // ending in B...
                if (SetProperty(ref _callers, value))
                {
                    if (IsDynamicIntercom)
                    {
                        DisplayCallers = string.Join(",", Callers);
                    }
                    else
                    {
                        DisplayCallers = string.Join(Environment.NewLine, Callers);
                        if (Callers.Count >= MaxDisplayCallers)
                        {
                            DisplayCallers = DisplayCallers + "...";
                        }
                    }
                }
            }
        }

        public string DisplayCallers
        {
            get { return _displayCallers; }
            set { SetProperty(ref _displayCallers, value); }
        }
        
        public DateTime StartTime
        {
            get { return _startTime; }
            set { SetProperty(ref _startTime, value); }
        }
        
        public DateTime? EndTime
        {
            get { return _endTime; }
            set
            {
                SetProperty(ref _endTime, value);
                // A non-null end time writes Duration from the hours, minutes and seconds of
                // EndTime minus StartTime, each padded to two digits: 10:00:00 to 11:05:07 shows
                // 01h 05m 07s. Null restores Call in progress. This overwrites any missed, failed
                // or busy text, so StartTime must be set before it and those flags after it.
                if (value != null)
                {
                    var totalTimeSpan = value.Value - StartTime;
                    Duration = AddDigit(totalTimeSpan.Hours) + "h " + AddDigit(totalTimeSpan.Minutes) + "m " + AddDigit(totalTimeSpan.Seconds) + "s";
                }
                else
                {
                    Duration = CallInProgress;
                }
            }
        }
        public string Duration
        {
            get { return _duration; }
            set { SetProperty(ref _duration, value); }
        }
        public bool IsOutgoing
        {
            get { return _isOutgoing; }
            set { SetProperty(ref _isOutgoing, value); }
        }

        public bool IsMissed
        {
            get { return _isMissed; }
            set
            {
                // Only a change to true writes Missed Call into Duration, and setting it back to
                // false leaves Duration as it was; IsFailed and IsBusy follow the same pattern.
                if (SetProperty(ref _isMissed, value) && IsMissed)
                {
                    Duration = MissedCallText;
                }
            }
        }

        public bool IsFailed
        {
            get { return _isFailed; }
            set
            {
                if (SetProperty(ref _isFailed, value) && IsFailed)
                {
                    Duration = FailedCallText;
                }
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (SetProperty(ref _isBusy, value) && IsBusy)
                {
                    Duration = BusyCallText;
                }
            }
        }

        public bool HasBeenPickedUp { get; set; }
        public string ExtensionNumber
        {
            get { return _extensionNumber; }
            set { SetProperty(ref _extensionNumber, value); }
        }
        public bool IsDynamicIntercom
        {
            get { return _isDynamicIntercom; }
            set { SetProperty(ref _isDynamicIntercom, value); }
        }

        public bool IsSIPDIntercom
        {
            get { return _isSIPDIntercom; }
            set { SetProperty(ref _isSIPDIntercom, value); }
        }
        public bool ShowFavorite
        {
            get 
            { 
                return _showFavorite; 
            }
            set { SetProperty(ref _showFavorite, value); }
        }
        public string PreferredNumber
        {
            get { return _preferredNumber; }
            set { SetProperty(ref _preferredNumber, value); }
        }
        public string CallerIdInfo
        {
            get { return _calleridInfo; }
            set { SetProperty(ref _calleridInfo, value); }
        }

        public IEnumerable<string> AdhocIcmUsers
        {
            get { return _adhocIcmUsers; }
            set
            {
                // For dynamic intercom entries, while redial or add is still off, both are set to
                // whether any users are present; once both are on, later lists do not turn them
                // off. A null list on such an entry throws from Any.
                if (SetProperty(ref _adhocIcmUsers, value))
                {
                    if (IsDynamicIntercom)
                    {
                        if (!RedialVisibility || !HasAdd)
                        {
                            var hasAdhocUsers = AdhocIcmUsers.Any();
                            RedialVisibility = hasAdhocUsers;
                            HasAdd = hasAdhocUsers;
                        }
                    }
                }
            }
        }

        public bool IsSpeedDial
        {
            get { return _isSpeedDial; }
            set { SetProperty(ref _isSpeedDial, value); }
        }

        public bool CdtEntryCanBeMissed
        {
            get { return _cdtEntryCanBeMissed; }
            set { SetProperty(ref _cdtEntryCanBeMissed, value); }
        }

        public bool RedialVisibility
        {
            get { return _redialVisibility; }
            set { SetProperty(ref _redialVisibility, value); }
        }

        public CallHistoryStates CallHistoryState
        {
            get { return _callHistoryState; }
            set
            {
                // Only outgoing place calls react: Initiated sets IsOutgoing, and Missed, Failed
                // or Busy set the matching flag, which also writes Duration. Other states and
                // other call types only store the value.
                if (SetProperty(ref _callHistoryState, value) && CallType == CallType.OutgoingPlaceCall)
                {
                    if (CallHistoryState == CallHistoryStates.Initiated)
                    {
                        IsOutgoing = true;
                        return;
                    }
                    if (CallHistoryState == CallHistoryStates.Missed)
                    {
                        IsMissed = true;
                        return;
                    }
                    if (CallHistoryState == CallHistoryStates.Failed)
                    {
                        IsFailed = true;
                        return;
                    }
                    if (CallHistoryState == CallHistoryStates.Busy)
                    {
                        IsBusy = true;
                    }
                }
            }
        }

        public IList<Session> Participants
        {
            get { return _participants; }
            set { SetProperty(ref _participants, value); }
        }

        public virtual bool CanRedial { get { return true; } }

        public string Note { get; set; }
        /// <summary>
        /// Merges new names into Callers as a fresh list, which triggers the Callers setter;
        /// outgoing place calls are skipped. Names are deduplicated, empty ones dropped and the
        /// rest sorted before truncation, so non-dynamic entries keep the alphabetically first
        /// names: with a limit of 2, existing B plus A, an empty name and C gives A, B. A null
        /// callers argument throws from Union.
        /// </summary>
        public void ManageCallers(IList<string> callers)
        {
            if(CallType == CallType.OutgoingPlaceCall)
            {
                return;
            }
            if (IsDynamicIntercom)
            {
                Callers = Callers.Union(callers).Distinct().Where(x => !string.IsNullOrEmpty(x)).OrderBy(c => c).ToList();
            }
            else
            {
                //Only some of the callers needs to be stored in Callers object in order to save space
                Callers = Callers.Union(callers).Distinct().Where(x => !string.IsNullOrEmpty(x)).OrderBy(c => c).Take(MaxDisplayCallers).ToList();
            }
        }

        public void SetMaxDisplayCallers(int maxDisplayCallerCount)
        {
            // Zero is ignored and keeps the current limit; any other value replaces it for all
            // entries.
            if (maxDisplayCallerCount == 0)
                return;
            MaxDisplayCallers = maxDisplayCallerCount;
        }

        private string AddDigit(int value)
        {
            // Pads single-digit values with a leading zero, so 7 becomes 07 and 12 stays 12.
            return value < 10 ? "0" + value : value.ToString();
        }

        public void UpdateEntry(string firstName, string lastName, string phoneNumber)
        {
            // Adds the space only when a last name is present, and assigning ButtonLabel runs its
            // DisplayLabel and CallerIdInfo chain.
            ButtonLabel = firstName + (string.IsNullOrEmpty(lastName) ? string.Empty : (" " + lastName));
            PreferredNumber = phoneNumber;
            ShowFavorite = false;
        }

        /// <summary>
        /// Read and written by the AdhocIcmUsers setter.
        /// </summary>
        public virtual bool HasAdd { get; set; }
    }
}
