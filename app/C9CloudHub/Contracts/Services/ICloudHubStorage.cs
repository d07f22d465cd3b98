/*
 * Declares the store that holds the console's working state. This covers page and history caches
 * and navigation indexes, button and device lookups, the three call wells and the selected one,
 * group items, registration and mic flags, dial-pad entry, transfer and conference legs, unseen
 * history count and banners. Most members are plain get and set properties, so the store only
 * holds values and the code that reads or writes them decides what they mean. Clear resets the
 * store as a whole.
 */
using C9CallTypes.Group.Contracts;
using C9CloudHub.Contracts.Elements;
using C9CloudHub.Contracts.Elements.Buttons;
using C9CloudHub.Contracts.Elements.CallWells;
using C9CloudHub.Contracts.Elements.Pages;
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.DialPadState;
using System.Collections.Generic;

namespace C9CloudHub.Contracts.Services
{
    /// <summary>
    /// Mutable per-session state for the console: page caches, call wells, LEDs, mic state and
    /// transfer or conference legs. Clear resets it, for example between sessions.
    /// </summary>
    public interface ICloudHubStorage
    {
        /// <summary>
        /// The dictionary property has no setter, so the same dictionary object stays in place
        /// while callers add, replace or remove entries. The same holds for the other get-only
        /// collections here, such as GatewayButtons, Activities and Banners.
        /// </summary>
        IDictionary<CallType, AudioDeviceTarget> DefaultDeviceLookUp { get; }
        bool ShouldRememberDevice { get; set; }
        int GoToPageCurrentIndex { get; set; }
        int HistoryModeCurrentPageIndex { get; set; }
        int GoToPageMaxNumberOfPages { get; set; }
        /// <summary>
        /// Unlike the get-only collections, AllActivityItems, Pages and HistoryPages can be
        /// replaced as whole lists. Code that kept the old list object will not see entries added
        /// to the new one.
        /// </summary>
        IList<IActivityDialPadItem> AllActivityItems { get; set; }
        IList<string> GatewayButtons { get; }
        /// <summary>
        /// Keyed by the dial pad item instance, so a button must be looked up with the same object
        /// that was added.
        /// </summary>
        IDictionary<IDialPadItem, ICloudHubButtonCacheItem> ButtonLookUp { get; }
        IDictionary<AudioDeviceTarget, DeviceUsableMode> DeviceUsableLookUp { get; }
        IPageCloudHubCache PageOneCache { get; set; }
        IFavoritePageCloudHubCache FavoritePageCloudHubCache { get; set; }
        IHistoryPageCloudHubCache HistoryPageCloudHubCache { get; set; }
        ICloudHubPage PageOne { get; }
        ICloudHubPage PageTwo { get; }
        ICloudHubLedsCacheItem Leds { get; set; }
        IList<IDialPadItem> Activities { get; }
        ICloudHubPageNavigators PageOneNavigators { get; }
        ICloudHubPageNavigators PageTwoNavigators { get; }
        ICloudHubCallWell LeftHandset { get; }
        ICloudHubCallWell Microphone { get; }
        ICloudHubCallWell RightHandset { get; }
        AudioDeviceTarget SelectedCallWell { get; set; }
        ICloudHubCallWell GetCurrentCallWell();
        ICloudHubCallWell ToggleDeviceFrom { get; set; }
        ICloudHubCallwellToCompleteConferenceWith GetCallwellToCompleteConferenceWith();
        bool IsAdjustVolumeRightColumnButtons { get; set; }
        bool IsFavoriteAdjustVolumeRightColumnButtons { get; set; }
        bool EnableRemoteActiveButtonFlashing { get; set; }
        IGroupDialPadItem GroupOne { get; }
        IGroupDialPadItem GroupTwo { get; }
        IGroupDialPadItem GroupThree { get; }
        bool IsCisco { get; set; }
        bool CanToggleC2CPrivacy { get; set; }
        bool IsC2CRegistered { get; set; }
        bool IsCdtRegistered { get; set; }
        bool IsCdtExclusiveHold { get; set; }
        bool IsSipDynamicIntercomRegistered { get; set; }
        /// <summary>
        /// Ordered list of page caches that page navigation and GoToPage indexes refer to.
        /// </summary>
        IList<IPageCloudHubCache> Pages { get; set; }
        IList<IHistoryPageCloudHubCache> HistoryPages { get; set; }
        void SetPage(ICloudHubPage page);
        void SetCallWell(ICloudHubCallWell callWell);
        bool TryUpdateCallWellNavigators(ICloudHubCallWell callWell);
        void UpdateGroupItem(IGroupDialPadItem group);
        IEnumerable<ICloudHubCallWell> GetCallWells();
        void Clear();
        AudioDeviceTarget DialPadDevice { get; set; }
        string DialPadEntry { get; set; }
        bool MicOn { get; set; }
        bool MicInputSetToCloudHub { get; set; }
        bool MicMuted { get; set; }
        bool MicHolding { get; set; }
        AudioDeviceTarget PreSelectedDevice { get; set; }
        IConnectionUnderlying TransferLeg1 { get; set; }
        IConnectionUnderlying TransferLeg2 { get; set; }
        IConnectionUnderlying ConferenceLeg1 { get; set; }
        IConnectionUnderlying ConferenceLeg2 { get; set; }
        bool HasPendingRecordings { get; set; }
        /// <summary>
        /// Nothing in the contract bounds this count, so a negative or wrapped value is not
        /// rejected here.
        /// </summary>
        int UnseenCallHistoryCount { get; set; }
        IList<ICloudHubBanner> Banners { get; }
    }
}
