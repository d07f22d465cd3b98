/*
 * Holds the in-memory UI state of the CloudHub screens: the pages and navigators for two displays,
 * the three call wells and which one is selected, the dial-pad entry, and several lookups, groups
 * and flags. Most members are plain properties. The call-well setters and SelectedCallWell all
 * pass through CheckCallWell, so the visible well's Stop, Start, Reset and volume-mode calls
 * follow every change of either the selection or the well stored in the selected slot. SetPage and
 * TryUpdateCallWellNavigators keep each display's navigators in step with what it shows. Clear
 * resets the session part of this state in place.
 */
using System.Collections.Generic;
using System.Linq;
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Elements;
using C9CloudHub.Contracts.Elements.Buttons;
using C9CloudHub.Contracts.Elements.CallWells;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Services;
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.DialPadState;
using System;
using C9CallTypes.Group.Contracts;

namespace C9CloudHub.Services
{
    public class CloudHubStorage : ICloudHubStorage
    {
        public CloudHubStorage()
        {
            DialPadDevice = AudioDeviceTarget.None;
            DialPadEntry = string.Empty;
            PreSelectedDevice = AudioDeviceTarget.None;
            DefaultDeviceLookUp = new Dictionary<CallType, AudioDeviceTarget>();
            ButtonLookUp = new Dictionary<IDialPadItem, ICloudHubButtonCacheItem>();
            Activities = new List<IDialPadItem>();

            // All three devices start as usable. The dictionary is get-only and is not touched by
            // Clear, so its entries persist across resets.
            DeviceUsableLookUp = new Dictionary<AudioDeviceTarget, DeviceUsableMode>
            {
                { AudioDeviceTarget.Microphone, DeviceUsableMode.Usable },
                { AudioDeviceTarget.LeftHandset, DeviceUsableMode.Usable },
                { AudioDeviceTarget.RightHandset, DeviceUsableMode.Usable },
            };

            AllActivityItems = new List<IActivityDialPadItem>();
            GatewayButtons = new List<string>();
            Banners = new List<ICloudHubBanner>();
        }

        public bool HasPendingRecordings { get; set; }
        public int UnseenCallHistoryCount { get; set; }
        /// <summary>
        /// The get-only collections keep one instance for the object's lifetime; Clear empties them
        /// in place, so references held elsewhere stay valid.
        /// </summary>
        public IDictionary<CallType, AudioDeviceTarget> DefaultDeviceLookUp { get; }
        public bool ShouldRememberDevice { get; set; }
        public int GoToPageCurrentIndex { get; set; }
        public int HistoryModeCurrentPageIndex { get; set; }
        public int GoToPageMaxNumberOfPages { get; set; }
        public IList<IActivityDialPadItem> AllActivityItems { get; set; }
        public IList<string> GatewayButtons { get; }
        public IDictionary<IDialPadItem, ICloudHubButtonCacheItem> ButtonLookUp { get; }
        public IDictionary<AudioDeviceTarget, DeviceUsableMode> DeviceUsableLookUp { get; }
        public IPageCloudHubCache PageOneCache { get; set; }
        public IFavoritePageCloudHubCache FavoritePageCloudHubCache { get; set; }
        public IHistoryPageCloudHubCache HistoryPageCloudHubCache { get; set; }
        public ICloudHubLedsCacheItem Leds { get; set; }

        public ICloudHubPage PageOne { get; private set; }
        public ICloudHubPage PageTwo { get; private set; }
        public IList<IDialPadItem> Activities { get; }

        public ICloudHubPageNavigators PageOneNavigators { get; private set; }
        public ICloudHubPageNavigators PageTwoNavigators { get; private set; }

        /// <summary>
        /// Each setter below compares by reference, so storing the same instance again does
        /// nothing, and a different instance passes through CheckCallWell before the field changes.
        /// </summary>
        private ICloudHubCallWell _leftHandset, _microphone, _rightHandset;
        public ICloudHubCallWell LeftHandset
        {
            get => _leftHandset;
            private set
            {
                if (_leftHandset != value)
                {
                    CheckCallWell(_leftHandset, value);
                    _leftHandset = value;
                }
            }
        }

        public ICloudHubCallWell Microphone
        {
            get => _microphone;
            private set
            {
                if (_microphone != value)
                {
                    CheckCallWell(_microphone, value);
                    _microphone = value;
                }
            }
        }

        public ICloudHubCallWell RightHandset
        {
            get => _rightHandset;
            private set
            {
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
                if (_selectedCallWell != value)
                {
                    // The previously visible well is captured before the selection changes, so
                    // CheckCallWell can stop it and start the newly visible one. For example,
                    // switching from LeftHandset to Microphone calls Stop on the left well and
                    // Start on the microphone well when both are duration-aware; if no microphone
                    // well is stored, nothing is stopped or started.
                    var cw = GetCurrentCallWell();
                    _selectedCallWell = value;
                    CheckCallWell(cw, GetCurrentCallWell());
                }
            }
        }

        public ICloudHubCallWell GetCurrentCallWell()
        {
            // Returns null when the selection is None or any other target, and also when the
            // selected slot is empty.
            switch (SelectedCallWell)
            {
                case AudioDeviceTarget.Microphone:
                    return Microphone;
                case AudioDeviceTarget.LeftHandset:
                    return LeftHandset;
                case AudioDeviceTarget.RightHandset:
                    return RightHandset;
            }

            return null;
        }

        public ICloudHubCallWell ToggleDeviceFrom { get; set; }

        public AudioDeviceTarget DialPadDevice { get; set; }
        public string DialPadEntry { get; set; }
        public bool MicOn { get; set; }
        public bool MicMuted { get; set; }
        public bool MicHolding { get; set; }
        public bool MicInputSetToCloudHub { get; set; }
        public AudioDeviceTarget PreSelectedDevice { get; set; }
        public ICloudHubCallwellToCompleteConferenceWith GetCallwellToCompleteConferenceWith()
        {
            // GetCallWells yields nothing until all three wells are stored, so this returns null
            // until then. Otherwise it returns the first well, in microphone, left, right order,
            // that reports it can complete the conference.
            return GetCallWells().OfType<ICloudHubCallwellToCompleteConferenceWith>().FirstOrDefault(cw=>cw.CanCompleteConference(this));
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

        public void SetPage(ICloudHubPage page)
        {
            // Pages for any other screen are ignored. Navigators are regenerated only for
            // navigator-aware pages; for other pages the earlier navigators for that display stay
            // in place.
            if (page.TargetScreen == VirtualDevice.DisplayOne)
            {
                PageOne = page;
                if (page is ICloudHubNavigatorAware navigatorAware)
                    PageOneNavigators = navigatorAware.GenerateNavigators();
            }

            if (page.TargetScreen == VirtualDevice.DisplayTwo)
            {
                PageTwo = page;
                if (page is ICloudHubNavigatorAware navigatorAware)
                    PageTwoNavigators = navigatorAware.GenerateNavigators();
            }
        }

        public void SetCallWell(ICloudHubCallWell callWell)
        {
            // Routing by DeviceTarget keeps each well in the slot for its own target, which
            // CheckCallWell relies on when it compares the selection with the new well's target.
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
                // Only microphone, left and right handset wells can be stored.
                default: throw new ArgumentOutOfRangeException();
            }
        }

        public bool TryUpdateCallWellNavigators(ICloudHubCallWell callWell)
        {
            // The well must match the currently selected one and target display two; otherwise the
            // navigators are left as they are and false is returned. No selection or an empty slot
            // gives null here, which counts as no match.
            var foundCurrentCallWell = GetCurrentCallWell()?.IsMatched(callWell);
            if (foundCurrentCallWell == true && callWell.TargetScreen == VirtualDevice.DisplayTwo)
            {
                PageTwoNavigators = callWell.GenerateNavigators();
                return true;
            }

            return false;
        }

        public void UpdateGroupItem(IGroupDialPadItem group)
        {
            // Only refs G1, G2 and G3 are stored, and a group replaces the earlier one with the
            // same ref; a group with any other ref is ignored.
            if (@group.GroupRef == "G1")
                GroupOne = group;
            else if (@group.GroupRef == "G2")
                GroupTwo = group;
            else if (@group.GroupRef == "G3")
                GroupThree = group;
        }

        public IEnumerable<ICloudHubCallWell> GetCallWells()
        {
            // All three wells or none are yielded, in microphone, left, right order.
            if (Microphone == null || LeftHandset == null || RightHandset == null) yield break;
            yield return Microphone;
            yield return LeftHandset;
            yield return RightHandset;
        }

        public void Clear()
        {
            // Resets the dial-pad, lookup, page, navigator, call-well and transfer or conference
            // state. SelectedCallWell, the groups, the counters and flags, Leds, Pages,
            // HistoryPages, Banners, AllActivityItems, ToggleDeviceFrom and DeviceUsableLookUp
            // keep their values.
            DialPadDevice = AudioDeviceTarget.None;
            DialPadEntry = string.Empty;
            PreSelectedDevice = AudioDeviceTarget.None;
            DefaultDeviceLookUp.Clear();
            ButtonLookUp.Clear();
            Activities.Clear();
            GatewayButtons.Clear();
            PageOne = null;
            PageTwo = null;
            PageOneCache = null;
            FavoritePageCloudHubCache = null;
            HistoryPageCloudHubCache = null;
            PageOneNavigators = null;
            PageTwoNavigators = null;
            // Clearing the wells goes through their setters; because the new value is null,
            // CheckCallWell makes no Stop, Start or cancel calls.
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
            // Acts only when the new well belongs to the selected device, that is, when it is or
            // becomes the visible well. In that case it calls Stop on a duration-aware old well
            // and Start on a duration-aware new one, calls Reset on a new well of
            // ICdtSplittableConferenceCloudHubCallWell type, and cancels any volume mode on the
            // old well. A null new well never matches, so removing a well or selecting an empty
            // slot triggers none of these calls.
            if (SelectedCallWell == newCallWell?.DeviceTarget)
            {
                if (oldCallWell is ICloudHubCallDurationAwareCallWell d)
                {
                    d.Stop();
                }

                if (newCallWell is ICloudHubCallDurationAwareCallWell d2)
                {
                    d2.Start();
                }

                if (newCallWell is ICdtSplittableConferenceCloudHubCallWell cdt)
                {
                    cdt.Reset();
                }

                oldCallWell?.TryCancelVolumeMode(null);
            }
        }
    }
}
