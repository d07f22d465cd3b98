namespace C9CallTypes.Pbx.Contracts
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;
    using C9CallTypes.Pbx.Contracts.Services.CallManager;
    using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
    using MineTra.Contracts;
    using DrariRia.Dto;
    using DrameNix.Common.Components.Core;
    using DrameNix.Common.DialPadState;
    using DrameNix.Contracts;
    using DrameNix.Contracts.Contacts;
    using DrameNix.Contracts.Pagination;


    /// <summary>
    /// Interface common to the api classes PbxCallTile and PbxCallPropertyChangedEventArgs.
    /// </summary>
    public partial interface IPbxCallItem : IPbxItemBase, DrameNix.Common.CallWell.IDeviceTarget, IPbxReadOnlyProperties
    {

        /// <summary>Gets the AllowFloat (type bool).</summary>
        System.Boolean AllowFloat { get; }
        /// <summary>
        /// Gets the Underlying (read-only object of type C9CallTypes.Pbx.Contracts.IPbxCallItem).
        /// </summary>
        IPbxCallItem Underlying { get; }

        /// <summary>
        /// Identifies this particular call item instance; it is separate from the string
        /// ActiveInstance and CallInstanceId values found elsewhere on the call.
        /// </summary>
        int InstanceId { get; }

        /// <summary>
        /// Gets the IsPriorityOn (type bool).
        /// </summary>
        System.Boolean IsPriorityOn { get; }
    }

    /// <summary>
    /// Interface common to the api classes PbxDialPadItem and PbxSpeedDial.
    /// </summary>
    public partial interface IPbxDialPadItem : DrameNix.Common.DialPadState.IDialPadItem
    {

        /// <summary>
        /// Gets or sets the CallModel (type C9CallTypes.Pbx.Contracts.Services.CallManager.ICallModel).
        /// </summary>
        C9CallTypes.Pbx.Contracts.Services.CallManager.ICallModel CallModel { get; set; }
        /// <summary>
        /// Gets the VolumeRefreshedCommand (read-only icommand system).
        /// </summary>
        System.Windows.Input.ICommand VolumeRefreshedCommand { get; }
        /// <summary>
        /// Gets the TogglePrivacyCommand (read-only icommand system).
        /// </summary>
        System.Windows.Input.ICommand TogglePrivacyCommand { get; }
    }

    /// <summary>
    /// Defines operations for an appearance of an extension </summary>
    public partial interface IPbxExtensionAppearanceViewModel : DrameNix.Common.DialPadState.IAppearance<C9CallTypes.Pbx.Contracts.IPbxExtensionViewModel>, C9CallTypes.Pbx.Contracts.IPbxDialPadItem, DrameNix.Common.DialPadState.IActivityDialPadItem, DrameNix.Common.DialPadState.IPaginationAware
    {

        /// <summary>
        /// Gets the DeviceNotified (type bool).
        /// </summary>
        System.Boolean DeviceNotified { get; }

        /// <summary>
        /// Gets or sets the RingVolumeBuffer (type int).
        /// </summary>
        System.Int32 RingVolumeBuffer { get; set; }

        /// <summary>
        /// Gets or sets the AppearanceVolume (type int).
        /// </summary>
        System.Int32 AppearanceVolume { get; set; }

        /// <summary>
        /// Gets the IsButtonMuted (type bool).
        /// </summary>
        System.Boolean IsButtonMuted { get; }

        /// <summary>
        /// Gets the ToggleMuteButtonVolumeCommand (type ICommand).
        /// </summary>
        ICommand ToggleMuteButtonVolumeCommand { get; }

        /// <summary>
        /// Applies a new volume to this appearance. The settable AppearanceVolume property exists
        /// alongside it, so callers have two ways to change the value.
        /// </summary>
        void UpdateAppearanceVolume(int value);

        /// <summary>
        /// Gets the MuteRingVolume (type ICommand).
        /// </summary>
        ICommand MuteRingVolume { get; }
        /// <summary>
        /// Gets the MaxRingVolume (type ICommand).
        /// </summary>
        ICommand MaxRingVolume { get; }
        /// <summary>
        /// Gets the ShowAdvancedSettingsCommand (type ICommand).
        /// </summary>
        ICommand ShowAdvancedSettingsCommand { get; }
        /// <summary>
        /// Gets the SaveVolumeCommand (type ICommand).
        /// </summary>
        ICommand SaveVolumeCommand { get; }

        /// <summary>
        /// Re-evaluates the appearance's displayed state from its current call and extension data.
        /// </summary>
        void RefreshState();
        /// <summary>
        /// Recomputes the activities shown on this appearance after the float setting of its
        /// extension changes.
        /// </summary>
        void UpdateActivitiesOnFloat();

        /// <summary>
        /// Gets the IsPrivacyOn (type bool).
        /// </summary>
        System.Boolean IsPrivacyOn { get; }

        /// <summary>
        /// Gets the OwnAppearance (type bool).
        /// </summary>
        System.Boolean OwnAppearance { get; }

        /// <summary>Gets the PbxStartManager (type C9CallTypes.Pbx.Contracts.Services.PbxServices.IPbxStartManager).</summary>
        C9CallTypes.Pbx.Contracts.Services.PbxServices.IPbxStartManager PbxStartManager { get; }
    }
    /// <summary>
    /// Define operations for an extension
    /// </summary>
    public partial interface IPbxExtensionViewModel : DrameNix.Common.DialPadState.IAppearanceExtension<C9CallTypes.Pbx.Contracts.IPbxExtensionAppearanceViewModel>
    {

        /// <summary>Gets the Extension (read-only type C9CallTypes.Pbx.Contracts.Services.ExtensionServices.IExtension).</summary>
        C9CallTypes.Pbx.Contracts.Services.ExtensionServices.IExtension Extension { get; }
        /// <summary>
        /// Creates a new appearance view model for this extension.
        /// </summary>
        IPbxExtensionAppearanceViewModel GenerateAppearance();
        /// <summary>
        /// Gets the DisplayName property (type String).
        /// </summary>
        System.String DisplayName { get; }
        /// <summary>
        /// Whether calls on this extension may float between appearances. IExtension exposes a
        /// settable AllowFloat of the same name.
        /// </summary>
        System.Boolean AllowFloat { get; set; }

        /// <summary>
        /// Flips AllowFloat asynchronously. Callers should await the task before reading the
        /// result.
        /// </summary>
        System.Threading.Tasks.Task ToggleFloat();

        /// <summary>
        /// Command form of ToggleFloat for binding from XAML.
        /// </summary>
        ICommand ToggleFloatCommand { get; }
        /// <summary>
        /// Reorders this extension's appearances to match the order of the list passed in.
        /// </summary>
        void ReOrderLineAppearances(List<IPbxExtensionAppearanceViewModel> lineAppearances);
        /// <summary>
        /// Picks the next appearance to use, taking into account the pages currently present in the
        /// pagination.
        /// </summary>
        IPbxExtensionAppearanceViewModel GetNextAppearance(IEnumerable<IPage> pages);
    }

    public partial interface IPbxItemBase : DrameNix.Common.CallWell.IDeviceTarget
    {
        /// <summary>Gets the Extension (read-only type system.string).</summary>
        string Extension { get; }
        /// <summary>Gets the DisplayExtension (type System.String).</summary>
        string DisplayExtension { get; }
        /// <summary>Gets the property ActiveInstance (String).</summary>
        string ActiveInstance { get; }
        /// <summary>
        /// Gets or sets the IsPrivacyOn (type bool).
        /// </summary>
        System.Boolean IsPrivacyOn { get; set; }
        /// <summary>Gets the IsHoldRecall (type bool).</summary>
        bool IsHoldRecall { get; }
        /// <summary>Gets the IsConference (type bool).</summary>
        bool IsConference { get; }
        
        /// <summary>
        /// Speed dial contact that this item targets; it can be null when no speed dial is linked.
        /// </summary>
        IContactInfo TargetSpeedDial { get; set; }
        /// <summary>
        /// Set when the target speed dial has been detached from this item while TargetSpeedDial
        /// may still hold it.
        /// </summary>
        bool TargetSpeedDialUnlinked { get; set; }
    }
    /// <summary>
    /// Interface common to the api classes PbxCallTile and PbxCallPropertyChangedEventArgs.
    /// </summary>
    public partial interface IPbxReadOnlyProperties
    {

        /// <summary>Gets the ContactId (type long).</summary>
        System.Int64 ContactId { get; }
        /// <summary>
        /// Gets the FarEndContactName (type string).
        /// </summary>
        System.String FarEndContactName { get; }

        /// <summary>
        /// Gets the ExtendedSipInstances property (with type IEnumerable{IExtendedSipInstance}).
        /// </summary>
        IEnumerable<IExtendedSipInstance> ExtendedSipInstances { get; }
        /// <summary>
        /// Gets the CallState (type CallUiStates).
        /// </summary>
        CallUiStates CallState { get; }
        /// <summary>
        /// Gets the ConnectedNumber (type string).
        /// </summary>
        System.String ConnectedNumber { get; }
        /// <summary>
        /// Gets a value indicating whether the Call is ActiveOnUi (type bool).
        /// </summary>
        System.Boolean IsActiveOnUi { get; }
        /// <summary>
        /// Gets the Is3WayConference (type bool).
        /// </summary>
        System.Boolean Is3WayConference { get; }
        /// <summary>
        /// Gets the IsFarendConference (type bool).
        /// </summary>
        System.Boolean IsFarendConference { get; }
        /// <summary>
        /// Gets a value indicating whether the Call is Muted (type bool).
        /// </summary>
        System.Boolean IsMuted { get; }
        /// <summary>
        /// Gets a value indicating whether the Call is Ended (type bool).
        /// </summary>
        System.Boolean IsEnded { get; }
        /// <summary>
        /// Gets the CallFailedStatus (type int).
        /// </summary>
        Int32 CallFailedStatus { get; }

    }
    /// <summary>
    /// Interface common to the api class PbxCallTile.
    /// </summary>
    public partial interface IPbxReadWriteProperties : IPbxReadOnlyProperties
    {

        /// <summary>
        /// Gets or sets the ContactId (type long).
        /// </summary>
        System.Int64 ContactId { get; set; }

        /// <summary>
        /// Gets or sets the FarEndContactName (type string).
        /// </summary>
        System.String FarEndContactName { get; set; }

        /// <summary>
        /// Gets or sets the ExtendedSipInstances property (with type IEnumerable{IExtendedSipInstance}).
        /// </summary>
        IEnumerable<IExtendedSipInstance> ExtendedSipInstances { get; set; }
        /// <summary>
        /// Gets or sets the CallState (type CallUiStates).
        /// </summary>
        CallUiStates CallState { get; set; }
        /// <summary>
        /// Gets or sets the ConnectedNumber (type string).
        /// </summary>
        System.String ConnectedNumber { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether the Call is ActiveOnUi (type bool).
        /// </summary>
        System.Boolean IsActiveOnUi { get; set; }
        /// <summary>
        /// Gets or sets the Is3WayConference (type bool).
        /// </summary>
        System.Boolean Is3WayConference { get; set; }
        /// <summary>
        /// Gets or sets the IsFarendConference (type bool).
        /// </summary>
        System.Boolean IsFarendConference { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether the Call is Muted (type bool).
        /// </summary>
        System.Boolean IsMuted { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether the Call is Ended (type bool).
        /// </summary>
        System.Boolean IsEnded { get; set; }

        /// <summary>
        /// Gets or sets the CallFailedStatus (type int).
        /// </summary>
        Int32 CallFailedStatus { get; set; }
    }

    /// <summary>
    /// Interface for a tile in SpeedDial area.
    /// </summary>
    public partial interface IPbxSpeedDialViewModel : C9CallTypes.Pbx.Contracts.IPbxDialPadItem, QuabeVia.Components.ExtensionAppearances.ISpeedDialViewModel, DrameNix.Common.DialPadState.IActivityDialPadItem
    {
        /// <summary>
        /// Gets the ShowAdvancedSettingsCommand (read-only icommand system).
        /// </summary>
        System.Windows.Input.ICommand ShowAdvancedSettingsCommand { get; }
		/// <summary>
        /// Gets the SelectedExtensionChanged (read-only icommand system).
        /// </summary>
		System.Windows.Input.ICommand SelectedExtensionChanged { get; }
		/// <summary>
        /// Gets or sets the SelectedExtension (type IExtension).
        /// </summary>
		C9CallTypes.Pbx.Contracts.Services.ExtensionServices.IExtension SelectedExtension { get; set; }
		/// <summary>
        /// Gets or sets the OutboundExtensions (type IEnumerable{IExtension}).
        /// </summary>
		IEnumerable<C9CallTypes.Pbx.Contracts.Services.ExtensionServices.IExtension> OutboundExtensions { get; set; }

        /// <summary>
        /// Sets the default selected extension.
        /// </summary>
        void SetDefaultSelectedExtension();
        /// <summary>
        /// Re-evaluates the speed dial tile state; the dial pad item's own RefreshState is declared
        /// separately on the appearance interface.
        /// </summary>
        void RefreshState();
    }
}
