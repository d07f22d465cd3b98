using System;
using System.Collections.Generic;
using System.Linq;
using MineTra.Contracts;
using DrameNix.Common;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.CloudHub;
using CloudHubCallHistoryEntry = C9CloudHub.Elements.CloudHubCallHistoryEntry;
using QuabeVia.Components.ButtonBoard.CloudHub.CallWells;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    /// <summary>
    /// Holds the hardware unit's page, call-well, group and device state between updates. Clear
    /// resets most of it, but some members (history cache, banners, groups, mic flags, counters)
    /// are left as they are.
    /// </summary>
    public class CloudHubStorage : ICloudHubStorage
    {
        #region Properties

        public bool HasPendingRecordings { get; set; }

        public int UnseenCallHistoryCount { get; set; }

        public IDictionary<CallType, AudioDeviceTarget> DefaultDeviceLookUp { get; }

        public IList<IActivityDialPadItem> ForcedActivities { get; }

        public bool ShouldRememberDevice { get; set; }

        public int GoToPageCurrentIndex { get; set; }

        public int HistoryModeCurrentPageIndex { get; set; }

        public int GoToPageMaxNumberOfPages { get; set; }

        public IList<IActivityDialPadItem> AllActivityItems { get; set; }

        public bool RecordingOnDemandPressed { get; set; }

        public IList<string> GatewayButtons { get; }

        public IDictionary<IDialPadItem, ICloudHubButtonCacheItem> ButtonLookUp { get; }

        public IDictionary<AudioDeviceTarget, DrameNix.Common.Components.Audio.DeviceUsableMode> DeviceUsableLookUp { get; }

        public IPageCloudHubCache PageOneCache { get; set; }

        public IFavoritePageCloudHubCache FavoritePageCloudHubCache { get; set; }

        public IHistoryPageCloudHubCache HistoryPageCloudHubCache { get; set; }

        public ICloudHubLedsCacheItem Leds { get; set; }

        public ICloudHubPage PageOne { get; private set; }

        public ICloudHubPage PageTwo { get; private set; }

        public IList<IDialPadItem> Activities { get; }

        public ICloudHubPageNavigators PageOneNavigators { get; private set; }

        public ICloudHubPageNavigators PageTwoNavigators { get; private set; }

        private ICloudHubCallWell _leftHandset;
        public ICloudHubCallWell LeftHandset
        {
            get => _leftHandset;
            private set
            {
                // Reassigning the same call well is a no-op, so its duration timer is not
                // restarted.
                if (_leftHandset != value)
                {
                    // Runs before the field is overwritten so CheckCallWell still sees the old
                    // call well and can stop it.
                    CheckCallWell(_leftHandset, value);

                    _leftHandset = value;
                }
            }
        }

        private ICloudHubCallWell _microphone;
        public ICloudHubCallWell Microphone
        {
            get => _microphone;
            private set
            {
                // Same rule as LeftHandset: only a real change triggers CheckCallWell, with old
                // and new passed.
                if (_microphone != value)
                {
                    CheckCallWell(_microphone, value);
                    
                    _microphone = value;
                }
            }
        }

        private ICloudHubCallWell _rightHandset;
        public ICloudHubCallWell RightHandset
        {
            get => _rightHandset;
            private set
            {
                // Same rule as LeftHandset: CheckCallWell gets the old call well before it is
                // replaced.
                if (_rightHandset != value)
                {
                    CheckCallWell(_rightHandset, value);

                    _rightHandset = value;
                }
            }
        }

        private AudioDeviceTarget _selectedCallWell;
        public AudioDeviceTarget SelectedCallWell
        {
            get => _selectedCallWell;
            set
            {
                // Selection changes hand over timers and volume mode between the wells of the old
                // and new device.
                if (_selectedCallWell != value)
                {
                    // Keep a reference to the current device
                    var currentDevice = GetCurrentCallWell();
                    // Set the value to the parameter
                    _selectedCallWell = value;
                    // We can now get the (new) current device
                    // Pass both to check the call well state
                    CheckCallWell(currentDevice, GetCurrentCallWell());
                }
            }
        }

        /// <summary>
        /// Throws for any target other than the three wells, including None, so callers must set
        /// SelectedCallWell to a real device first. The result may still be null if that well has
        /// not been set.
        /// </summary>
        public ICloudHubCallWell GetCurrentCallWell()
        {
            switch (SelectedCallWell)
            {
                case AudioDeviceTarget.Microphone:
                    return Microphone;

                case AudioDeviceTarget.LeftHandset:
                    return LeftHandset;

                case AudioDeviceTarget.RightHandset:
                    return RightHandset;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public ICloudHubCallWell ToggleDeviceFrom { get; set; }

        public AudioDeviceTarget DialPadDevice { get; set; }

        public string DialPadEntry { get; set; }

        public bool MicOn { get; set; }

        public bool MicMuted { get; set; }

        public bool MicHolding { get; set; }

        public bool MicInputSetToCloudHub { get; set; }

        public AudioDeviceTarget PreSelectedDevice { get; set; }

        public ICloudHubCallWell GetCallwellToCompleteConferenceWith()
        {
            // Picks the first well either flagged to complete a conference or backed by
            // ConferenceLeg1. A null well in GetCallWells would throw here, so all three wells
            // must be set before calling.
            return GetCallWells().FirstOrDefault(cw => (cw as CloudDialToneCloudHubTransferConferenceLeg1CallWell)?.Underlying.Leg1InvokeMode == CloudDialToneInvokeMode.CompleteConference ||
                                               cw.GetUnderlying() == ConferenceLeg1);
        }

        public bool IsAdjustVolumeRightColumnButtons { get; set; }

        public bool IsFavoriteAdjustVolumeRightColumnButtons { get; set; }

        public bool EnableRemoteActiveButtonFlashing { get; set; }

        public IGroupDialPadItem GroupOne { get; private set; }

        public IGroupDialPadItem GroupTwo { get; private set; }

        public IGroupDialPadItem GroupThree { get; private set; }

        public bool IsCisco { get; set; }

        public bool CanToggleC2CPrivacy { get; set; }

        public bool IsC2CRegistered { get; set; }

        public bool IsCdtRegistered { get; set; }

        public bool IsCdtExclusiveHold { get; set; }

        public bool IsSipDynamicIntercomRegistered { get; set; }

        public IList<IPageCloudHubCache> Pages { get; set; }

        public IList<IHistoryPageCloudHubCache> HistoryPages { get; set; }

        public IList<ICloudHubBanner> Banners { get; }

        #endregion

        public CloudHubStorage()
        {
            DialPadDevice = AudioDeviceTarget.None;
            DialPadEntry = string.Empty;
            PreSelectedDevice = AudioDeviceTarget.None;
            DefaultDeviceLookUp = new Dictionary<CallType, AudioDeviceTarget>();
            ButtonLookUp = new Dictionary<IDialPadItem, ICloudHubButtonCacheItem>();
            Activities = new List<IDialPadItem>();
            // Every device starts Disabled, so lookups by the three well targets never miss.
            DeviceUsableLookUp = new Dictionary<AudioDeviceTarget, DrameNix.Common.Components.Audio.DeviceUsableMode>
            {
                { AudioDeviceTarget.Microphone, DrameNix.Common.Components.Audio.DeviceUsableMode.Disabled },
                { AudioDeviceTarget.LeftHandset, DrameNix.Common.Components.Audio.DeviceUsableMode.Disabled },
                { AudioDeviceTarget.RightHandset, DrameNix.Common.Components.Audio.DeviceUsableMode.Disabled }
            };
            AllActivityItems = new List<IActivityDialPadItem>();
            ForcedActivities = new List<IActivityDialPadItem>();
            GatewayButtons = new List<string>();

            HistoryModeCurrentPageIndex = 0;

            // Starts with an empty history list so the history cache is never null before the
            // first history load.
            HistoryPageCloudHubCache = new HistoryPageCloudHubCache(new List<CloudHubCallHistoryEntry>());

            Banners = new List<ICloudHubBanner>();
        }

        /// <summary>
        /// A page is stored against the screen it targets. Navigators are replaced only for
        /// navigator-aware pages, so a plain page keeps the previous screen's navigators.
        /// </summary>
        public void SetPage(ICloudHubPage page)
        {
            if (page.TargetScreen == VirtualDevice.Lcd1)
            {
                PageOne = page;

                if (page is ICloudHubNavigatorAware navigatorAware)
                {
                    PageOneNavigators = navigatorAware.GenerateNavigators();
                }
            }

            if (page.TargetScreen == VirtualDevice.Lcd2)
            {
                PageTwo = page;

                if (page is ICloudHubNavigatorAware navigatorAware)
                {
                    PageTwoNavigators = navigatorAware.GenerateNavigators();
                }
            }
        }

        /// <summary>
        /// Routes through the property setters so the timer and volume handover in CheckCallWell
        /// still runs. Throws if the well targets None or an unknown device.
        /// </summary>
        public void SetCallWell(ICloudHubCallWell callWell)
        {
            switch (callWell.DeviceTarget)
            {
                case AudioDeviceTarget.Microphone:
                    Microphone = callWell;
                    break;

                case AudioDeviceTarget.LeftHandset:
                    LeftHandset = callWell;
                    break;

                case AudioDeviceTarget.RightHandset:
                    RightHandset = callWell;
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public bool TryUpdateCallWellNavigators(ICloudHubCallWell callWell)
        {
            // Only the selected well, shown on LCD2, may rebuild PageTwoNavigators. The cast
            // assumes such a call well is navigator-aware and throws otherwise.
            if (GetCurrentCallWell()?.IsMatched(callWell) == true &&
                callWell.TargetScreen == VirtualDevice.Lcd2)
            {
                PageTwoNavigators = ((ICloudHubNavigatorAware)callWell).GenerateNavigators();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Group refs other than G1, G2 or G3 are silently ignored.
        /// </summary>
        public void UpdateGroupItem(IGroupDialPadItem group)
        {
            if (group.GroupRef == "G1")
            {
                GroupOne = group;
            }
            else if (group.GroupRef == "G2")
            {
                GroupTwo = group;
            }
            else if (group.GroupRef == "G3")
            {
                GroupThree = group;
            }
        }

        /// <summary>
        /// Yields all three wells in a fixed order, including nulls for wells not yet set.
        /// </summary>
        public IEnumerable<ICloudHubCallWell> GetCallWells()
        {
            yield return Microphone;
            yield return LeftHandset;
            yield return RightHandset;
        }

        public void Clear()
        {
            DialPadDevice = AudioDeviceTarget.None;
            DialPadEntry = string.Empty;
            PreSelectedDevice = AudioDeviceTarget.None;
            DefaultDeviceLookUp.Clear();
            ButtonLookUp.Clear();
            Activities.Clear();
            ForcedActivities.Clear();
            GatewayButtons.Clear();
            PageOne = null;
            PageTwo = null;
            PageOneCache = null;
            FavoritePageCloudHubCache = null;
            PageOneNavigators = null;
            PageTwoNavigators = null;
            // Clearing the wells through the setters stops the selected well's duration timer and
            // cancels its volume mode.
            LeftHandset = null;
            RightHandset = null;
            Microphone = null;
            ShouldRememberDevice = false;
            TransferLeg1 = null;
            TransferLeg2 = null;
            ConferenceLeg1 = null;
            ConferenceLeg2 = null;
        }

        public IConnectionUnderlying TransferLeg1 { get; set; }

        public IConnectionUnderlying TransferLeg2 { get; set; }

        public IConnectionUnderlying ConferenceLeg1 { get; set; }

        public IConnectionUnderlying ConferenceLeg2 { get; set; }

        private void CheckCallWell(ICloudHubCallWell oldCallWell, ICloudHubCallWell newCallWell)
        {
            // Only acts when the new well belongs to the selected device. A null new well never
            // matches, so clearing a well does not stop its timer here.
            if (SelectedCallWell == newCallWell?.DeviceTarget)
            {
                (oldCallWell as ICloudHubCallDurationAwareCallWell)?.Stop();

                (newCallWell as ICloudHubCallDurationAwareCallWell)?.Start();

                (newCallWell as ICdtSplittableConferenceCloudHubCallWell)?.Reset();

                oldCallWell?.TryCancelVolumeMode();
            }
        }
    }
}
