/*
 * Defines the view model for one configured extension. It covers ring tone, volume, divert, call
 * forwarding, floating and registration or provisioning status. It is disposable and subscribes
 * and unsubscribes for updates. ToDto turns its settings into the CdtUserExtension type that the
 * extension service saves.
 */
namespace C9CallTypes.CloudDialTone.Contracts
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows.Input;

    using DrariRia.Dto;

    using DrameNix.Common.DialPadState;
    using DrameNix.Contracts.Pagination;

    /// <summary>
    /// The appearance behind this view model is typed as ICdtExtensionAppearanceModel, which in
    /// turn is an appearance of this interface.
    /// </summary>
    public interface ICdtExtensionViewModel : IAppearanceExtension<ICdtExtensionAppearanceModel>, IDisposable
    {
        long Id { get; }

        int UserId { get; }

        long ExtensionId { get; }

        string RingTone { get; set; }

        ICommand MuteAttributeVolume { get; }

        ICommand MaxAttributeVolume { get; }

        bool ApplyingVolumeFromAdvSettings { get; set; }

        int RingToneVolume { get; set; }

        string RingCadence { get; set; }

        int Volume { get; set; }

        bool Priority { get; set; }

        bool IHoldRecallEnabled { get; set; }

        bool UHoldRecallEnabled { get; set; }

        bool AllowPopup { get; set; }

        bool DivertStatus { get; set; }

        ICommand DivertStatusToggle { get; }

        void UpdateRegistrationStatus(bool registered);

        bool IsPrimary { get; set; }

        string SocketId { get; set; }

        bool IsOutboundChannel { get; }

        void SetupBatchSubscribe();

        void Subscribe();

        string FirmLineDisplayName { get; }

        string DisplayName { get; }

        string DirectInwardDial { get; }

        bool IsDivertToggleEnabled { get; set; }

        /// <summary>
        /// Chooses the next appearance from the given pages, so the result depends on the pages the
        /// caller passes.
        /// </summary>
        ICdtExtensionAppearanceModel GetNextAppearance(IEnumerable<IPage> pages);

        string DivertTarget { get; set; }

        /// <summary>
        /// Kept next to DivertTarget so the earlier target can be restored or compared after a
        /// change.
        /// </summary>
        string PreviousDivertTarget { get; set; }

        ObservableCollection<string> DivertTargetList { get; set; }

        string CallForwardNoAnswer { get; }

        int CallForwardNoAnswerNoOfRing { get; }

        string CallForwardBusy { get; }

        void UpdateDisplayName(string buttonLabel);

        bool AllowFloat { get; set; }

        bool AllowRemoteActiveFloat { get; set; }

        void LogErrorSavingSettings();

        ICommand ToggleFloatCommand { get; }

        ICommand ToggleRemoteActiveFloatCommand { get; }

        void UpdateFloat();

        void UpdateRemoteActiveFloat();

        bool IsProvisioned { get; }

        /// <summary>
        /// onLayout tells the view model whether the extension is on the current layout.
        /// </summary>
        void UpdateProvisionedStatus(bool onLayout);

        void UnSubscribe();

        /// <summary>
        /// Returns the type that ICdtExtensionService.SaveAsync accepts.
        /// </summary>
        CdtUserExtension ToDto();

        ButtonRecordingOption ButtonRecordingOption { get; }
    }
}
