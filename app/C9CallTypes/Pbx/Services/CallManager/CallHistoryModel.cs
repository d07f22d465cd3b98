using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Core;
using Prism.Mvvm;
using System;

namespace C9CallTypes.Pbx.Services.CallManager
{
    /// <summary>
    /// I contain logic for PBX call history UI presentation.
    /// </summary>
    public class CallHistoryModel : BindableBase
    {
        #region Public Properties

        /// <summary>
        /// I represent the downstream PBX extension I.D.
        /// </summary>
        public string ExtensionNumber
        {
            get => _extensionNumber;
            // MyExtensionFormatted is built from this value and is not re-announced when it
            // changes.
            set => SetProperty(ref _extensionNumber, value);
        }

        /// <summary>
        /// I represent a foreign key for contacts.
        /// </summary>
        public long ContactId
        {
            get => _contactId;
            set => SetProperty(ref _contactId, value);
        }

        /// <summary>
        /// I represent the name of the contact
        /// </summary>
        public string ContactName
        {
            get => _contactName;
            set => SetProperty(ref _contactName, value);
        }

        /// <summary>
        /// I determine if the contact is flagged as favorite.
        /// </summary>
        public bool IsNotFavorite
        {
            // The flag holds the negation, so true means the contact is not a favourite.
            get => _isNotFavorite;
            set => SetProperty(ref _isNotFavorite, value);
        }

        /// <summary>
        /// I represent a formatted telephone number.
        /// </summary>
        public string PreferredNumberFormatted
        {
            // PhoneTypeDisplay also depends on this value, but no change notification is raised
            // for it here.
            get => _preferredNumberFormatted;
            set => SetProperty(ref _preferredNumberFormatted, value);
        }

        /// <summary>
        /// I represent arbitrary start time for call history.
        /// </summary>
        public DateTime CallStartTime
        {
            get => _callStartTime;
            set => SetProperty(ref _callStartTime, value);
        }

        /// <summary>
        /// I represent arbitrary end time for call history.
        /// </summary>
        public DateTime CallEndTime
        {
            get => _callEndTime;
            set => SetProperty(ref _callEndTime, value);
        }

        /// <summary>
        /// I represent a state enum for call history
        /// </summary>
        public CallHistoryStates CallHistoryState
        {
            get => _callHistoryState;
            // IsInitiated, IsAnswered, IsMissed and IsAnsweredElsewhere are derived from this
            // state, so bindings are told to re-read them whenever the state changes.
            set
            {
                if (SetProperty(ref _callHistoryState, value))
                {
                    RaisePropertyChanged(nameof(IsInitiated));
                    RaisePropertyChanged(nameof(IsAnswered));
                    RaisePropertyChanged(nameof(IsMissed));
                    RaisePropertyChanged(nameof(IsAnsweredElsewhere));
                }
            }
        }

        /// <summary>
        /// I represent the type of the phone number.
        /// </summary>
        public PhoneNumberType PhoneNumberType
        {
            get => _phoneNumberType;
            set
            {
                SetProperty(ref _phoneNumberType, value);
                // PhoneTypeDisplay is computed from this value, so bindings are told to re-read it
                // whenever the type is set.
                RaisePropertyChanged(nameof(PhoneTypeDisplay));
            }
        }

        /// <summary>
        /// I determine if the phone number is unknown.
        /// </summary>
        public bool IsUnknown => PhoneNumberType == PhoneNumberType.Unknown;

        /// <summary>
        /// I determine if the call was initiated.
        /// </summary>
        public bool IsInitiated => CallHistoryState == CallHistoryStates.Initiated;

        /// <summary>
        /// I determine if the call was answered.
        /// </summary>
        public bool IsAnswered => CallHistoryState == CallHistoryStates.Answered;

        /// <summary>
        /// I determine if the call was missed.
        /// </summary>
        public bool IsMissed => CallHistoryState == CallHistoryStates.Missed;

        /// <summary>
        /// I determine if the call was answered elsewhere (by a different user or other device).
        /// </summary>
        public bool IsAnsweredElsewhere =>
            CallHistoryState == CallHistoryStates.AnsweredElsewhere;

        /// <summary>
        /// I represent human friendly time elapsed string.
        /// </summary>
        public string TimeElapsedString
        {
            // This holds a snapshot; it stays as it was until SetTimeElapsedString is called again
            // with a newer time.
            get => _timeElapsedString;
            set => SetProperty(ref _timeElapsedString, value);
        }

        /// <summary>
        /// I represent human friendly representation for the downstream PBX extension number.
        /// </summary>
        public string MyExtensionFormatted => $"EXT: {ExtensionNumber}";

        /// <summary>
        /// I represent human friendly phone type display string.
        /// </summary>
        public string PhoneTypeDisplay
        {
            get
            {
                // A type label without a number to follow it would be meaningless, so it is hidden
                // when the number is blank or the type is Unknown.
                if (string.IsNullOrWhiteSpace(PreferredNumberFormatted)
                    || PhoneNumberType == PhoneNumberType.Unknown)
                {
                    return string.Empty;
                }
                // The enum name is shown as is, followed by a colon, e.g. "Mobile:".
                return $"{PhoneNumberType}:";
            }
        }

        /// <summary>
        /// I represent an object external identifier.
        /// </summary>
        public string UniqueCallIdentifier { get; set; }

        #endregion

        #region Private Members

        private string _contactName;
        private PhoneNumberType _phoneNumberType;
        private bool _isNotFavorite;
        private string _preferredNumberFormatted;
        private DateTime _callStartTime;
        private DateTime _callEndTime;
        private CallHistoryStates _callHistoryState;
        private string _extensionNumber;
        private long _contactId;
        private string _timeElapsedString;

        #endregion

        #region Public Methods

        /// <summary>
        /// I determine the human readable time elapsed string for the associated call history.
        /// </summary>
        public void SetTimeElapsedString(DateTime dateTimeNow)
        {
            // A CallStartTime later than dateTimeNow gives a negative span, which is below one
            // second and so shows "NOW".
            TimeSpan timeElapsedSpan = dateTimeNow.Subtract(CallStartTime);

            // NOW
            if (timeElapsedSpan.TotalSeconds < 1)
            {
                TimeElapsedString = "NOW";
                return;
            }

            // SECONDS
            if (timeElapsedSpan.TotalMinutes < 1)
            {
                // TotalSeconds is truncated toward zero, so 59.9 seconds shows "59 SECS AGO".
                int seconds = (int)timeElapsedSpan.TotalSeconds;
                string secondsLabel = seconds == 1 ? "SEC" : "SECS";
                TimeElapsedString = $"{seconds} {secondsLabel} AGO";
                return;
            }

            // MINUTES
            if (timeElapsedSpan.TotalHours < 1)
            {
                // Minutes is the minute component; under one hour it equals the whole minutes
                // elapsed, so 5 minutes 40 seconds shows "5 MINS AGO".
                int minutes = timeElapsedSpan.Minutes;
                string minutesLabel = minutes == 1 ? "MIN" : "MINS";
                TimeElapsedString = $"{minutes} {minutesLabel} AGO";
                return;
            }

            // HOURS
            if (timeElapsedSpan.TotalDays < 1)
            {
                // From one hour up to one day the text switches to the call's clock time, e.g.
                // "02:15 PM", with a 12-hour "hh" hour and the current culture's AM/PM designator.
                TimeElapsedString = $"{CallStartTime.ToString("hh:mm tt")}";
                return;
            }

            // DAYS
            if (timeElapsedSpan.TotalDays < 7)
            {
                // Under seven days only the weekday name is shown, e.g. "Tuesday"; Enum ToString
                // gives the English name regardless of culture.
                TimeElapsedString = CallStartTime.DayOfWeek.ToString();
                return;
            }
            
            // DEFAULT TO LOCALE DATE FORMAT
            TimeElapsedString = $"{CallStartTime.ToString("d", System.Threading.Thread.CurrentThread.CurrentCulture)}";
        }
        #endregion
    }
}
