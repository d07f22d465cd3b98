// Stands in for the button board service contract, which no file of the parts holds; its members
// are those of ButtonBoardService (032) that the parts call.
using System;
using System.Collections.Generic;
using C9ButtonBoard.Contracts.Modes;
using C9ButtonBoard.Contracts.Services.Mapping;
using C9ButtonBoard.Contracts.Services.Pbx;
using C9ButtonBoard.Contracts.Services.States;
using C9ButtonBoard.Contracts.Services.Usb;
using C9ButtonBoard.Contracts.USB;
using C9ButtonBoard.Wpf.VirtualButtonBoard;
using C9CallTypes.AudioBroadcast.Contracts;
using C9CallTypes.Group.Contracts;
using C9CallTypes.Pbx.Contracts;
using C9CallTypes.Pbx.Contracts.Services.ExtensionServices;
using C9CallTypes.Pbx.Contracts.Services.PbxServices;
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Extension;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.ProductType;
using DrameNix.Common.Services;
using DrameNix.Contracts;
using DrameNix.Contracts.Contacts;
using C9StateMachine;
using Prism.Events;

namespace C9ButtonBoard.Contracts.Services
{
    /// <summary>
    /// Drives the hardware or on-screen button board from the state of buttons, groups and calls.
    /// </summary>
    public interface IButtonBoardService
    {
        /// <summary>
        /// The constructor builds this as a Lazy over a container resolve, so the button store is
        /// created on the first read of Value, not when the service is constructed.
        /// </summary>
        Lazy<IButtonStore> ButtonStore { get; }
        DialPadMode DialPadState { get; }
        IDndService DndService { get; }
        ITraderProductTypeService ProductTypeService { get; }
        IDevice Device { get; }
        IButtonBoardMappingService MappingService { get; }
        IButtonStateService StateService { get; }
        IButtonBoardButtonStorage Storage { get; }
        IPbxButtonBoardLocationCalculator PbxCalculator { get; }
        IFloatServiceNew FloatService { get; }
        IButtonBoardModeFactory Factory { get; }
        IUserPreferenceCacheService UserPreferenceCacheService { get; }
        IUserInfoCacheService UserInfoCacheService { get; }
        IExtensionInfoCacheService ExtensionInfoCacheService { get; }
        IDesktopSettingsService DesktopSettingsService { get; }
        IAudioDeviceManager AudioDeviceManager { get; }
        IVirtualButtonBoardService VirtualButtonBoardService { get; }
        IButtonBoardSynchronizer ButtonBoardSynchronizer { get; }
        IEventAggregator EventAggregator { get; }
        IPbxStartManager PbxStartManager { get; }
        ITaskFactory TaskFactory { get; }
        IBroadcastService BroadcastService { get; }
        string InitializedDeviceName { get; }

        /// <summary>
        /// It has the same int, bool, bool shape as InvokeButtonPressed's boardIndex, isKeyDown and
        /// isFloat.
        /// </summary>
        event Action<int, bool, bool> ButtonPressed;
        event Action<string> DeviceInitialized;
        event EventHandler RefreshButtonBoardSetting;
        /// <summary>
        /// It carries the same parameter type that InvokePbxButtonPressed takes.
        /// </summary>
        event Action<PbxButtonPressedParameter> PbxButtonPressed;

        void ToggleGlobalMute();
        void SetMasterVolume(int volume);
        void PreselectionChanged(AudioDeviceTarget deviceTarget);
        /// <summary>
        /// Returns whether the local board is connected; while a cloud hub holds the board it is
        /// false.
        /// </summary>
        bool CloudHubConnected(bool anyDeviceConnection);
        void UpdateCdtRegistration(bool isRegistered);
        void OnIntercomCallStatusChanged(string c9RefNum);
        void ToggleDialPad(ToggleDialToneDialPadFrom toggleFrom, AudioDeviceTarget device, string extension);
        void ToggleDynamicGroupIntercomDialPad(AudioDeviceTarget device);
        void OnIntercomDnDChanged(bool isDnd);
        void OnC2CDnDChanged(bool isOn);
        void OnDialPadStateChanged(DialPadMode mode);
        void OnC2CPrivacyChanged(bool isOn);
        /// <summary>
        /// Leaving out the argument passes true, so the mapping is synced too unless a caller
        /// passes false.
        /// </summary>
        void SyncContext(bool syncMapping = true);
        /// <summary>
        /// A null list keeps what is stored; an empty list clears it.
        /// </summary>
        void RefreshPbx(IList<IContactInfo> contacts, IList<IExtension> extensions);
        /// <summary>
        /// This overload is selected by registration and Cisco flags. It is separate from the
        /// contact and extension overload above, whose lists carry their own null and empty rules.
        /// </summary>
        void RefreshPbx(bool isRegistered, bool isCisco);
        void RefreshCdt();
        void OnLogOff();
        void UpdateReplay(bool replaying);
        void ConnectToDevice();
        void InitializeButtonAndGroupStates();
        void UpdateGroup(string groupRef, string groupName, bool ptt);
        /// <summary>
        /// Initialization takes the speed dials and the extensions together. The create and remove
        /// methods below then add or drop caches for one extension, or for a list of speed dials,
        /// at a time.
        /// </summary>
        void InitializeCdt(IList<IDialPadItem> speedDials, IList<IAppearanceExtension<IAppearance>> extensions);
        void CreateCdtButtonCaches(IAppearanceExtension<IAppearance> extension);
        void RemoveCdtButtonCaches(IAppearanceExtension<IAppearance> extension);
        void CreateCdtSpeedDialCaches(IList<IDialPadItem> cdtSpeedDials);
        void RemoveCdtSpeedDialCaches(IList<IDialPadItem> cdtSpeedDials);
        void RefreshSetting();
        void ButtonCreated(IButtonDialPadItem button);
        void ButtonDeleted(IButtonDialPadItem button);
        void ButtonLabelChanged(IButtonDialPadItem button);
        /// <summary>
        /// IButtonStateService.UpdateCdtAppearance has this same parameter list without extensionId
        /// and reports whether any stored value changed. Both the current state and the previous
        /// state are passed so the transition itself is visible.
        /// </summary>
        void UpdateCdtAppearance(string c9ref, string extensionId, IConnectionState state, IConnectionState previousState, string buttonLabel,
                                 int volume, AudioDeviceTarget audioDeviceType, bool isPriority, bool isHoldRecall, bool isPrivate, string buttonContentString, bool boxedOn, bool joinedUnsupervisedViaOther);
        /// <summary>
        /// This mirrors IButtonStateService.UpdateCdtSpeedDial. The flag called showPrivacyLock
        /// here is named isPrivate there.
        /// </summary>
        void UpdateCdtSpeedDial(string c9RefNum, IConnectionState state, IConnectionState previousState, string buttonLabel, int getVolume, AudioDeviceTarget audioDeviceType,
                                bool isPriority, bool isHoldRecall, bool showPrivacyLock, string buttonContentString, bool isRequesting, bool hasUnderlying, bool alwaysBoxOn);
        /// <summary>
        /// This mirrors IButtonStateService.UpdateCdtBoxOn, and again showPrivacyLock here lines up
        /// with isPrivate there.
        /// </summary>
        void UpdateCdtBoxOn(string c9RefNum, IConnectionState state, IConnectionState previousState, string buttonLabel, int getVolume, AudioDeviceTarget audioDeviceType, bool isPriority, bool showPrivacyLock, string buttonContentString);
        /// <summary>
        /// A null item toggles transfer; an item is held as the transfer target.
        /// </summary>
        void HandleCdtTransferKeyPressed(IDialPadItem item, bool isKeyDown);
        /// <summary>
        /// Each box-on change takes both the box-on item and the speed dial it is paired with. Add
        /// passes the new item and remove passes the existing one.
        /// </summary>
        void AddBoxOn(IDialPadItem boxOnItem, IDialPadItem existingSpeedDial);
        void RemoveBoxOn(IDialPadItem existingBoxOnItem, IDialPadItem speedDialItem);
        void GlobalRelease();
        void C2CPrivacy();
        /// <summary>
        /// It has the same parameters and defaults as IButtonStateService.UpdateButtonState. A
        /// caller that leaves out isPrivate and isIcmMute sends both as false.
        /// </summary>
        void UpdateButton(string c9ref, IConnectionState currentState, IConnectionState previousState, string label, int volume, AudioDeviceTarget device, bool isPriority, bool isPrivate = false, bool isIcmMute = false);
        /// <summary>
        /// This overload is selected by a disconnected flag. The overload below takes text to show
        /// instead.
        /// </summary>
        void UpdatePbxItem(IPbxCallItem item, bool isDisconnected);
        /// <summary>
        /// Shows the text on the hardware keys of the call for a few seconds.
        /// </summary>
        void UpdatePbxItem(IPbxCallItem item, string text);
        /// <summary>
        /// isFloat defaults to false, so only a caller that passes true raises a float press.
        /// </summary>
        void InvokeButtonPressed(int boardIndex, bool isKeyDown, bool isFloat = false);
        void InvokePbxButtonPressed(PbxButtonPressedParameter parameter);
        IGroupDialPadItem GetGroupById(string groupRef);
        /// <summary>
        /// onPageIndex is the 1-based position of the key on the page shown.
        /// </summary>
        void SendToDevice(int onPageIndex, clo_packet_button_box_t btncfg);
        /// <summary>
        /// The LED and ticker packets carry no page position. Only the button-box overload above
        /// needs one.
        /// </summary>
        void SendToDevice(clo_packet_leds_t led);
        void SendToDevice(clo_packet_ticker_t ticker);
        /// <summary>
        /// pageIndex is a byte, so it can only name pages 0 to 255.
        /// </summary>
        void SwitchBacklight(bool isEnabled, byte pageIndex);
        /// <summary>
        /// It reports whether a device was found as a bool and does not throw on a miss.
        /// </summary>
        bool TryFindDevice();
    }
}
