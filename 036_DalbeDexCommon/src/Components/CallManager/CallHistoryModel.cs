/*
 * Holds one call-history entry for UI data binding, raising change notifications through Prism's
 * BindableBase when a backed property gets a new value. The read-only flags and display strings
 * are computed on each read, so some setters also raise notifications for the derived properties
 * that depend on them. The elapsed-time label never refreshes by itself: a caller must invoke
 * SetTimeElapsedString with the current time, and the label then stays fixed until the next call.
 */
using DalbeDex.Common.Models;
using DrameNix.Common.Components.CallHistory;
using Prism.Mvvm;
using System;
using DrameNix.Common.Components.Core;

namespace DalbeDex.Common.Components.CallManager
{
    public class CallHistoryModel : BindableBase
    {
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

        public string ExtensionNumber
        {
            get
            {
                return _extensionNumber;
            }
            set
            {
                SetProperty(ref _extensionNumber, value);
            }
        }

        public long ContactId
        {
            get
            {
                return _contactId;
            }
            set
            {
                SetProperty(ref _contactId, value);
            }
        }

        public string ContactName
        {
            get
            {
                return _contactName;
            }
            set
            {
                SetProperty(ref _contactName, value);
            }
        }

        public bool IsNotFavorite
        {
            get
            {
                return _isNotFavorite;
            }
            set
            {
                SetProperty(ref _isNotFavorite, value);
            }
        }

        public string PreferredNumberFormatted
        {
            get
            {
                return _preferredNumberFormatted;
            }
            set
            {
                SetProperty(ref _preferredNumberFormatted, value);
            }
        }

        public DateTime CallStartTime
        {
            get
            {
                return _callStartTime;
            }
            set
            {
                SetProperty(ref _callStartTime, value);
            }
        }

        public DateTime CallEndTime
        {
            get
            {
                return _callEndTime;
            }
            set
            {
                SetProperty(ref _callEndTime, value);
            }
        }

        public CallHistoryStates CallHistoryState
        {
            get
            {
                return _callHistoryState;
            }
            set
            {
                // SetProperty returns true only when the stored value actually changed, so the
                // four state flags are re-announced only on a real state change.
                if (SetProperty(ref _callHistoryState, value))
                {
                    RaisePropertyChanged(nameof(IsInitiated));
                    RaisePropertyChanged(nameof(IsAnswered));
                    RaisePropertyChanged(nameof(IsMissed));
                    RaisePropertyChanged(nameof(IsAnsweredElsewhere));
                }
            }
        }

        public PhoneNumberType PhoneNumberType
        {
            get
            {
                return _phoneNumberType;
            }
            set
            {
                SetProperty(ref _phoneNumberType, value);
                // This is raised even when SetProperty found the value unchanged, because its
                // result is not checked here.
                RaisePropertyChanged(nameof(PhoneTypeDisplay));
            }
        }

        public bool IsUnknown => PhoneNumberType == PhoneNumberType.Unknown;
        public bool IsInitiated => CallHistoryState == CallHistoryStates.Initiated;
        public bool IsAnswered => CallHistoryState == CallHistoryStates.Answered;
        public bool IsMissed => CallHistoryState == CallHistoryStates.Missed;
        public bool IsAnsweredElsewhere => CallHistoryState == CallHistoryStates.AnsweredElsewhere;

        public string TimeElapsedString
        {
            get
            {
                return _timeElapsedString;
            }
            set
            {
                SetProperty(ref _timeElapsedString, value);
            }
        }

        /// <summary>
        /// String interpolation turns a null ExtensionNumber into an empty string, giving "EXT: "
        /// rather than throwing.
        /// </summary>
        public string MyExtensionFormatted => $"EXT: {ExtensionNumber}";

        /// <summary>
        /// Returns an empty string when there is no formatted number or the type is Unknown;
        /// otherwise it returns the enum member's name followed by a colon.
        /// </summary>
        public string PhoneTypeDisplay
        {
            get
            {
                if (string.IsNullOrWhiteSpace(PreferredNumberFormatted) || PhoneNumberType == PhoneNumberType.Unknown)
                {
                    return string.Empty;
                }

                return PhoneNumberType.ToString() + ":";
            }
        }

        /// <summary>
        /// A plain auto-property, so changing it raises no PropertyChanged notification.
        /// </summary>
        public string UniqueCallIdentifier { get; set; }

        /// <summary>
        /// Measures the time from CallStartTime to the given moment and takes the first matching
        /// bucket, from smallest to largest. For example, 45 seconds gives "45 SECS AGO" and 90
        /// seconds gives "1 MIN AGO". A start time later than dateTimeNow makes the duration
        /// negative, and that lands in the "NOW" case.
        /// </summary>
        public void SetTimeElapsedString(DateTime dateTimeNow)
        {
            TimeSpan callDuration = dateTimeNow.Subtract(this.CallStartTime);
            if (callDuration.TotalSeconds < 1)
            {
                this.TimeElapsedString = "NOW";
                return;
            }

            if (callDuration.TotalMinutes < 1)
            {
                // The cast truncates, so 59.9 seconds shows as "59 SECS AGO".
                int seconds = (int)callDuration.TotalSeconds;
                string secondsDisplay = seconds == 1 ? "SEC" : "SECS";
                this.TimeElapsedString = $"{seconds} {secondsDisplay} AGO";
                return;
            }

            if (callDuration.TotalHours < 1)
            {
                // The Minutes component equals the whole minutes here, because the total is
                // already known to be under one hour.
                int minutes = callDuration.Minutes;
                string minutesDisplay = minutes == 1 ? "MIN" : "MINS";
                this.TimeElapsedString = $"{minutes} {minutesDisplay} AGO";
                return;
            }

            if (callDuration.TotalDays < 1)
            {
                // From one hour up to one day, the label switches from a relative age to the
                // start's clock time, formatted with the current culture.
                this.TimeElapsedString = this.CallStartTime.ToString("hh:mm tt");
                return;
            }

            if (callDuration.TotalDays < 7)
            {
                // Within a week the label shows only the weekday name, so it does not tell apart
                // two calls on the same weekday.
                this.TimeElapsedString = this.CallStartTime.DayOfWeek.ToString();
                return;
            }

            // Calls seven or more days old show the short date pattern of the calling thread's
            // culture.
            this.TimeElapsedString = this.CallStartTime.ToString("d", System.Threading.Thread.CurrentThread.CurrentCulture);
        }
    }
}
