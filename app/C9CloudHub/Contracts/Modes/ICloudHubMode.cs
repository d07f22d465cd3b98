/*
 * Defines one display mode of the cloud hub. Every member takes the ICloudHubService to act on as
 * its first argument, rather than reaching it through a property. The members fall into rendering
 * and page updates, call well updates, and hardware presses. Each press carries a pressed or
 * key-down flag, so a press and its release arrive as two separate calls. OnLoaded, OnUnloading
 * and OnLogOff are the mode's lifecycle hooks.
 */
using C9CloudHub.Contracts.Elements;
using C9CloudHub.Contracts.Elements.CallWells;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Services;
using MineTra.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.DialPadState;
using System.Collections.Generic;

namespace C9CloudHub.Contracts.Modes
{
    /// <summary>
    /// One hub display mode; it handles rendering, updates and every hardware button press.
    /// </summary>
    public interface ICloudHubMode
    {
        /// <summary>
        /// Reports which CloudHubMode value this implementation represents.
        /// </summary>
        CloudHubMode Mode { get; }
        void RefreshHistory(ICloudHubService cloudHubService);
        void Render(ICloudHubService cloudHubService, ICloudHubPage page);
        /// <summary>
        /// One overload takes only page one and can suppress a mode change, with disableModeChange
        /// defaulting to false. The other takes the full page list, page one and the favorites
        /// page.
        /// </summary>
        void UpdatePages(ICloudHubService cloudHubService, IPageCloudHubCache pageOne, bool disableModeChange = false);
        void UpdatePages(ICloudHubService cloudHubService, IList<IPageCloudHubCache> pages, IPageCloudHubCache pageOne, IPageCloudHubCache favoritePageCloudHubCache);
        /// <summary>
        /// isCallWellAffected defaults to false.
        /// </summary>
        void UpdateButton(ICloudHubService cloudHubService, IDialPadItem item, bool isCallWellAffected = false);
        void UpdateNavigators(ICloudHubService cloudHubService);
        void RefreshAll(ICloudHubService cloudHubService);
        void UpdateFloatViewport(ICloudHubService cloudHubService);
        void UpdateDefaultDevice(ICloudHubService cloudHubService, CallType callType, AudioDeviceTarget defaultDevice);
        void OnUnloading(ICloudHubService cloudHubService);
        void OnLoaded(ICloudHubService cloudHubService);
        void SetCallWell(ICloudHubService cloudHubService, ICallWellItem callWellItem);
        void UpdatePbxIsRegistered(ICloudHubService cloudHubService, bool isRegistered);
        void UpdateCdtIsRegistered(ICloudHubService cloudHubService, bool isRegistered);
        void UpdateMasterVolume(ICloudHubService cloudHubService, int masterVolume);
        /// <summary>
        /// buttonPageIndex counts positions within the page; isKeyDown is true on press and false
        /// on release.
        /// </summary>
        void PressCallButton(ICloudHubService cloudHubService, int buttonPageIndex, ICloudHubPage page, bool isKeyDown);
        /// <summary>
        /// The context, device, dial pad and function buttons take a uint index. Call buttons take
        /// an int position within the page.
        /// </summary>
        void PressContextButton(ICloudHubService cloudHubService, uint index, bool pressed);
        void PressSettingsButton(ICloudHubService cloudHubService, bool pressed);
        void PressVolumeDownButton(ICloudHubService cloudHubService, bool pressed);
        void PressVolumeUpButton(ICloudHubService cloudHubService, bool pressed);
        void PressDeviceButton(ICloudHubService cloudHubService, uint index, bool pressed);
        void PressHoldButton(ICloudHubService cloudHubService, bool pressed);
        void PressReleaseButton(ICloudHubService cloudHubService, bool pressed);
        void PressDialPadButton(ICloudHubService cloudHubService, uint index, bool pressed);
        /// <summary>
        /// The two overloads accept either a generic call well item or the hub's own call well.
        /// </summary>
        void UpdateCallWell(ICloudHubService cloudHubService, ICallWellItem callWellItem);
        void UpdateCallWell(ICloudHubService cloudHubService, ICloudHubCallWell callWellItem);
        /// <summary>
        /// The repaint is given a sync result alongside the call well.
        /// </summary>
        void RepaintCurrentCallWell(ICloudHubService cloudHubService, ICloudHubCallWell callWellItem, CloudHubCallWellSyncResult syncResult);
        void SetCurrentCallWell(ICloudHubService cloudHubService, AudioDeviceTarget audioDeviceTarget);
        void RefreshCallDuration(ICloudHubService cloudHubService, ICloudHubCallWell callWell);
        void RefreshDialPadProgress(ICloudHubService cloudHubService, string entry, AudioDeviceTarget deviceTarget);
        void UpdateDeviceUsability(ICloudHubService cloudHubService, AudioDeviceTarget audioDeviceTarget);
        void OnLogOff(ICloudHubService cloudHubService);
        /// <summary>
        /// targetCallTypes is a params array, so a caller may pass no types, which gives an empty
        /// array.
        /// </summary>
        void OnClearCallHistory(ICloudHubService cloudHubService, ICloudHubPage page, params CallType[] targetCallTypes);
        void UpdateCallWellVolume(ICloudHubService cloudHubService, IDialPadItem item, int volume);
        void RefreshPage(ICloudHubService cloudHubService, ICloudHubPage page, params CallType[] targetCallTypes);
        /// <summary>
        /// Returns whether the float button was added, removed or unchanged.
        /// </summary>
        FloatButtonChangeMode UpdateActivityItem(ICloudHubService cloudHubService, IActivityDialPadItem item, bool isAdd);
        /// <summary>
        /// PBX call well volume is keyed by the connection underlying, not by a dial pad item as in
        /// UpdateCallWellVolume.
        /// </summary>
        void UpdatePbxCallWellVolume(ICloudHubService cloudHubService, IConnectionUnderlying connectionUnderlying, int volume);
        void ResetInternalAmp(ICloudHubService cloudHubService);
        void ToggleMic(ICloudHubService cloudHubService);
        void SetMicMuteState(ICloudHubService cloudHubService, ICloudHubCallWell callWell);
        void SetDevicePreSelection(ICloudHubService cloudHubService, AudioDeviceTarget selectedDevice);
        void PressFunctionButton(ICloudHubService cloudHubService, uint index, bool pressed);
        void UpdateCdtExclusiveHold(ICloudHubService cloudHubService);
        void UpdateSipDynamicSpeedDials(ICloudHubService cloudHubService, bool isRegistered);
        void SetBanner(ICloudHubService cloudHubService, ICloudHubBanner banner);
    }
}
