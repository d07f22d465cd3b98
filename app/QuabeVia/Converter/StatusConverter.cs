/*
 * Maps call and line states to status key strings built from color, activity and lamping names for
 * WPF bindings. Three converters unpack binding values and pass them to StatusHelper. Its
 * GetStatus overloads test a state's flags in a fixed order and return the first matching key, or
 * an empty string when none match. Keys are composed once into static strings such as
 * "Red_Ringing_Flash". Suffixes such as _Recall and _Private are appended for hold recall and
 * private calls. Public properties and the flashing lists expose the same keys for comparison.
 */
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using DrameNix.Common.Converters;
using C9StateMachine;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace QuabeVia.Converter
{
    /// <summary>
    /// Expects at least three values: the CallUiStates state, the private flag and the hold-recall
    /// flag. An unset flag counts as false; any other flag value must be a boxed bool, or the cast
    /// throws.
    /// </summary>
    public class PbxStateToStatusConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // With no state yet, the Offline key is returned with no suffixes, which is "Offline".
            if (values[0] == DependencyProperty.UnsetValue)
            {
                return StatusHelper.GetStatus(CallUiStates.Offline, false, false);
            }

            var isPrivate = values[1] != DependencyProperty.UnsetValue && (bool)values[1];
            var isHoldRecall = values[2] != DependencyProperty.UnsetValue && (bool)values[2];

            // A first value that is not a CallUiStates gives Binding.DoNothing, so the target
            // keeps its current value. For example, Busy with isPrivate true gives
            // "Green_Talking_Solid_Private".
            var state = values[0] as CallUiStates?;
            if (state != null)
            {
                return StatusHelper.GetStatus(state.Value, isPrivate, isHoldRecall);
            }
            return Binding.DoNothing;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Reads values[0] as a CdtState and values[1] as the hold-recall flag. values[2] is read only
    /// when the state is unset, and an optional values[3] carries the flashing choice.
    /// </summary>
    public class CdtStateToStatusConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values[0] == DependencyProperty.UnsetValue)
            {
                // Without a state, a true values[2] shows "Idle"; anything else, including an
                // unset value, shows "Offline".
                if ((values[2] != DependencyProperty.UnsetValue) && (bool)values[2])
                {
                    return StatusHelper.GetStatus(CdtState.Idle);
                }
                return StatusHelper.GetStatus(CdtState.Offline);
            }

            var state = values[0] as CdtState;
            if (state != null)
            {
                var isFlashing = true;
                if (values.Length > 3)
                {
                    // Flashing defaults to true both when there is no fourth value and when that
                    // value is unset or not a bool.
                    isFlashing = (values[3] as bool?) ?? true;
                }

                var isHoldRecall = values[1] != DependencyProperty.UnsetValue && (bool)values[1];
                return StatusHelper.GetStatus(state, isHoldRecall, isFlashing);
            }
            // A first value that is not a CdtState leaves the target unchanged.
            return Binding.DoNothing;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Single-value converter that picks the StatusHelper overload by the runtime type of the
    /// state, using the default hold-recall and flashing settings. Null or an unrecognised type
    /// gives an empty string.
    /// </summary>
    public class StateToStatusConverter : CachedMarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }

            var ringDownState = value as RingDownState;
            if (ringDownState != null)
            {
                return StatusHelper.GetStatus(ringDownState);
            }

            var shoutState = value as ShoutDownState;
            if (shoutState != null)
            {
                return StatusHelper.GetStatus(shoutState);
            }

            var intercomState = value as IntercomState;
            if (intercomState != null)
            {
                return StatusHelper.GetStatus(intercomState);
            }

            var hootState = value as HootState;
            if (hootState != null)
            {
                return StatusHelper.GetStatus(hootState);
            }

            var cdtState = value as CdtState;
            if (cdtState != null)
            {
                return StatusHelper.GetStatus(cdtState);
            }

            // The nullable as-cast unboxes a CallUiStates enum value; no private or recall suffix
            // is added on this path.
            var callUiState = value as CallUiStates?;
            if (callUiState != null)
            {
                return StatusHelper.GetStatus(callUiState.Value);
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Each GetStatus overload checks the state's flags from top to bottom and returns on the first
    /// true one. When several flags are set, the earlier check decides, so reordering the checks
    /// changes which key a state shows.
    /// </summary>
    public static class StatusHelper
    {
        /// <summary>
        /// isFlashing affects only the PRing and UBusy cases. For example, PRing with isFlashing
        /// false gives "DarkGreen_Ringing" instead of "DarkGreen_Ringing_Flash".
        /// </summary>
        public static string GetStatus(RingDownState state, bool isFlashing = true)
        {
            if (state.IsOffline)
            {
                return string.Format("{0}", ColorEnum.Offline);
            }
            if (state.IsIdle)
            {
                return string.Format("{0}", ColorEnum.Idle);
            }

            if (state.IsURing) //Flashing
            {
                return _uRing;
            }
            if (state.IsIHold)
            {
                return _iHold;
            }
            if (state.IsUHold)
            {
                return _uHold;
            }
            if (state.IsIRing) //Flashing
            {
                return _iRing;
            }
            if (state.IsAllBusy)
            {
                return _allBusy;
            }
            if (state.IsPRing) //Flashing
            {
                return isFlashing ? _pRing : _pRing_not_flashing;
            }

            if (state.IsGRing) //Flashing
            {
                return _gRing;
            }

            if (state.IsUBusy) //Flashing
            {
                return isFlashing ? _uBusy : _uBusy_not_flashing;
            }

            // Reached when none of the listed flags is set.
            return string.Empty;
        }

        /// <summary>
        /// IsActive maps to the idle key "Idle". IsUBusy gives "Red_Talking_Flash", IsIBusy gives
        /// "Green_Talking_Flash" and IsAllBusy gives "Green_Talking_Solid".
        /// </summary>
        public static string GetStatus(ShoutDownState state)
        {
            if (state.IsOffline)
            {
                return string.Format("{0}", ColorEnum.Offline);
            }
            if (state.IsActive)
            {
                return string.Format("{0}", ColorEnum.Idle);
            }
            if (state.IsUBusy) //Flashing
            {
                return _uBusyHootShoutdownIntercom;
            }
            if (state.IsIBusy)
            {
                return _iBusy;
            }
            if (state.IsAllBusy)
            {
                return _allBusy;
            }
            return string.Empty;
        }

        /// <summary>
        /// Uses the same busy keys as the shout-down overload, plus IRing giving
        /// "Green_Ringing_Flash" and URing giving "Red_Ringing_Flash". The idle key comes from
        /// IsIdle rather than IsActive.
        /// </summary>
        public static string GetStatus(IntercomState state)
        {
            if (state.IsOffline)
            {
                return string.Format("{0}", ColorEnum.Offline);
            }
            if (state.IsIdle)
            {
                return string.Format("{0}", ColorEnum.Idle);
            }
            if (state.IsUBusy) //Flashing
            {
                return _uBusyHootShoutdownIntercom;
            }
            if (state.IsIBusy)
            {
                return _iBusy;
            }
            if (state.IsAllBusy)
            {
                return _allBusy;
            }
            if (state.IsIRing)
            {
                return _iRing;
            }
            if (state.IsURing) //Flashing
            {
                return _uRing;
            }
            return string.Empty;
        }

        /// <summary>
        /// Maps a hoot state to the same keys, in the same order, as the ShoutDownState overload.
        /// </summary>
        public static string GetStatus(HootState state)
        {
            if (state.IsOffline)
            {
                return string.Format("{0}", ColorEnum.Offline);
            }
            if (state.IsActive)
            {
                return string.Format("{0}", ColorEnum.Idle);
            }
            if (state.IsUBusy) //Flashing
            {
                return _uBusyHootShoutdownIntercom;
            }
            if (state.IsIBusy)
            {
                return _iBusy;
            }
            if (state.IsAllBusy)
            {
                return _allBusy;
            }
            return string.Empty;
        }

        /// <summary>
        /// Builds a new seven-element array on each call. _uBusy and _uOnline hold the same text,
        /// "DarkGreen_Talking_Flash", so that key appears twice.
        /// </summary>
        public static string[] GetStatusFlashingGreen()
        {
            return new[] { _allBusy, _iBusy, _iRing, _gRing, _pRing, _uOnline, _uBusy };
        }

        /// <summary>
        /// Holds only "Red_Ringing_Flash" and "Red_Talking_Flash"; the pre-ring key "Red_Flash" is
        /// not in this list.
        /// </summary>
        public static string[] GetStatusFlashingRed()
        {
            return new[] { _uRing, _uBusyHootShoutdownIntercom };
        }

        /// <summary>
        /// Appends the recall suffix before the private one. For example, IHold with both flags
        /// gives "Yellow_Recall_Private", and Offline with neither gives "Offline".
        /// </summary>
        public static object GetStatus(CallUiStates state, bool isPrivate, bool isHoldRecall)
        {
            var iconData = GetStatus(state);
            var postfix = isPrivate ? "_Private" : "";
            var postfix2 = isHoldRecall ? "_Recall" : "";
            return iconData + postfix2 + postfix;
        }

        /// <summary>
        /// Used only in the group-ring key, making it "Green_Ringing_Flash_PeerOn".
        /// </summary>
        private const string PeerOn = "PeerOn";

        /// <summary>
        /// Here the recall suffix is added only to the IHold, AllHold and AllHeld keys; transfer
        /// and conference holds ignore it. For example, AllHold with recall gives
        /// "Yellow_Peer_Recall".
        /// </summary>
        public static object GetStatus(CdtState state, bool isHoldRecall = false, bool isFlashing = true)
        {
            if (state.IsOffline)
            {
                return string.Format("{0}", ColorEnum.Offline);
            }
            if (state.IsIdle)
            {
                return string.Format("{0}", ColorEnum.Idle);
            }

            if (state.IsURing) //Flashing
            {
                return _uRing;
            }

            // IRing, PreRing and Initiated all show "Green_Ringing_Flash".
            if (state.IsIRing || state.IsPreRing || state.IsInitiated)
            {
                return _iRing;
            }

            if (state.IsGRing)
            {
                return _gRing;
            }

            //Flashing
            if (state.IsPeerRing || state.IsPeerPreRing || state.IsPeerInitiated)
            {
                // The three peer states share the dark-green ringing key, with or without the
                // _Flash part depending on isFlashing.
                return isFlashing ? _pRing : _pRing_not_flashing;
            }

            if (state.IsIHold)
            {
                return _iHold + (isHoldRecall ? "_Recall" : "");
            }

            if (state.IsAllHold)
            {
                return _allHold + (isHoldRecall ? "_Recall" : "");
            }
            if (state.IsUBusy) //Flashing
            {
                return isFlashing ? _uBusy : _uBusy_not_flashing;
            }
            if (state.IsIBusy)
            {
                return _iBusy;
            }
            if (state.IsAllBusy)
            {
                return _allBusy;
            }
            // AllHeld reuses the brown _uHold key, so it shows "Brown" or "Brown_Recall".
            if (state.IsAllHeld)
            {
                return _uHold + (isHoldRecall ? "_Recall" : "");
            }

            if (state.IsITransferHold)
            {
                return _transferHold;
            }

            if (state.IsIConferenceHold)
            {
                return _conferenceHold;
            }

            if (state.IsUTransferHold)
            {
                return _uTransferHold;
            }

            if (state.IsUConferenceHold)
            {
                return _uConferenceHold;
            }
            return string.Empty;
        }

        /// <summary>
        /// Idle maps to the flashing dark-green talking key rather than the "Idle" key used by the
        /// state-object overloads. PreRing maps to "Red_Flash" and Possession to plain "Green".
        /// Values not listed give an empty string.
        /// </summary>
        public static string GetStatus(CallUiStates state)
        {
            switch (state)
            {
                case CallUiStates.Offline:
                    return string.Format("{0}", ColorEnum.Offline);
                case CallUiStates.Busy:
                    return _allBusy;
                case CallUiStates.Idle:
                    return _uOnline; //Flashing
                case CallUiStates.PreRing:
                    return _preRingCallUiState;
                case CallUiStates.URing:
                    return _uRing; //Flashing
                case CallUiStates.IRing:
                    return _iRing; //Flashing
                case CallUiStates.IHold:
                    return _iHold;
                case CallUiStates.AllHold:
                    return _uHold;
                case CallUiStates.TransferHold:
                    return _transferHold;
                case CallUiStates.ConferenceHold:
                    return _conferenceHold;
                case CallUiStates.Possession:
                    return string.Format("{0}", ColorEnum.Green);
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Keys are composed once when the class is initialised. string.Format writes enum member
        /// names, so ColorEnum.Red, ActivityEnum.Ringing and LampingEnum.Flash give
        /// "Red_Ringing_Flash".
        /// </summary>
        private static readonly string _uRing = string.Format("{0}_{1}_{2}", ColorEnum.Red, ActivityEnum.Ringing, LampingEnum.Flash);
        private static readonly string _allBusy = string.Format("{0}_{1}_{2}", ColorEnum.Green, ActivityEnum.Talking, LampingEnum.Solid);
        private static readonly string _uBusy = string.Format("{0}_{1}_{2}", ColorEnum.DarkGreen, ActivityEnum.Talking, LampingEnum.Flash);
        private static readonly string _uBusy_not_flashing = string.Format("{0}_{1}", ColorEnum.DarkGreen, ActivityEnum.Talking);
        private static readonly string _iBusy = string.Format("{0}_{1}_{2}", ColorEnum.Green, ActivityEnum.Talking, LampingEnum.Flash);
        private static readonly string _iRing = string.Format("{0}_{1}_{2}", ColorEnum.Green, ActivityEnum.Ringing, LampingEnum.Flash);
        private static readonly string _gRing = string.Format("{0}_{1}_{2}_{3}", ColorEnum.Green, ActivityEnum.Ringing, LampingEnum.Flash, PeerOn);
        private static readonly string _pRing = string.Format("{0}_{1}_{2}", ColorEnum.DarkGreen, ActivityEnum.Ringing, LampingEnum.Flash);
        private static readonly string _pRing_not_flashing = string.Format("{0}_{1}", ColorEnum.DarkGreen, ActivityEnum.Ringing);
        private static readonly string _uHold = string.Format("{0}", ColorEnum.Brown);
        private static readonly string _iHold = string.Format("{0}", ColorEnum.Yellow);
        /// <summary>
        /// Gives _allHold its "Yellow_Peer" text.
        /// </summary>
        private const string Peer = "Peer";
        private static readonly string _allHold = string.Format("{0}_{1}", ColorEnum.Yellow, Peer);
        private static readonly string _conferenceHold = string.Format("{0}_{1}", ColorEnum.Yellow, HoldEnum.Conference);
        private static readonly string _transferHold = string.Format("{0}_{1}", ColorEnum.Yellow, HoldEnum.Transfer);
        private static readonly string _uConferenceHold = string.Format("{0}_{1}", ColorEnum.Brown, HoldEnum.Conference);
        private static readonly string _uTransferHold = string.Format("{0}_{1}", ColorEnum.Brown, HoldEnum.Transfer);
        private static readonly string _uOnline = string.Format("{0}_{1}_{2}", ColorEnum.DarkGreen, ActivityEnum.Talking, LampingEnum.Flash);
        private static readonly string _uBusyHootShoutdownIntercom = string.Format("{0}_{1}_{2}", ColorEnum.Red, ActivityEnum.Talking, LampingEnum.Flash);
        private static readonly string _preRingCallUiState = string.Format("{0}_{1}", ColorEnum.Red, LampingEnum.Flash);

        /// <summary>
        /// These properties return the same keys as the GetStatus overloads. GetActiveStatus
        /// returns "Idle", the value the Hoot and ShoutDown overloads give for IsActive.
        /// GetUBusyStatus and GetUOnlineStatus return identical text.
        /// </summary>
        public static string GetOfflineStatus
        {
            get { return string.Format("{0}", ColorEnum.Offline); }
        }

        public static string GetIdleStatus
        {
            get { return string.Format("{0}", ColorEnum.Idle); }
        }

        public static string GetActiveStatus
        {
            get { return string.Format("{0}", ColorEnum.Idle); }
        }

        public static string GetURingStatus
        {
            get { return _uRing; }
        }

        public static string GetIRingStatus
        {
            get { return _iRing; }
        }

        public static string GetIBusyStatus
        {
            get { return _iBusy; }
        }

        public static string GetUBusyStatus
        {
            get { return _uBusy; }
        }

        public static string GetHootShoutdownIntercomUBusyStatus
        {
            get { return _uBusyHootShoutdownIntercom; }
        }

        public static string GetAllBusyStatus
        {
            get { return _allBusy; }
        }

        public static string GetGRingStatus
        {
            get { return _gRing; }
        }

        public static string GetPRingStatus
        {
            get { return _pRing; }
        }

        public static string GetUHoldStatus
        {
            get { return _uHold; }
        }

        public static string GetIHoldStatus
        {
            get { return _iHold; }
        }

        public static string GetAllHoldStatus
        {
            get { return _allHold; }
        }

        public static string GetConfHoldStatus
        {
            get { return _conferenceHold; }
        }

        public static string GetUConfHoldStatus
        {
            get { return _uConferenceHold; }
        }

        public static string GetTransferHoldStatus
        {
            get { return _transferHold; }
        }

        public static string GetUTransferHoldStatus
        {
            get { return _uTransferHold; }
        }

        public static string GetUOnlineStatus
        {
            get { return _uOnline; }
        }

        /// <summary>
        /// Only the member names reach the keys, so renaming a member changes every key built from
        /// it; the numeric values play no part.
        /// </summary>
        private enum ActivityEnum
        {
            Ringing = 0,
            Talking = 1,
        }

        private enum ColorEnum
        {
            Offline = 0,
            Idle = 1,
            Green = 2,
            DarkGreen = 3,
            Red = 4,
            Yellow = 5,
            Brown = 6,
        }

        private enum HoldEnum
        {
            Transfer = 0,
            Conference = 1,
        }

        private enum LampingEnum
        {
            Flash = 0,
            Solid = 1,
        }
    }
}
