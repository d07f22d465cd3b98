/*
 * Declares the view model for one Cdt extension. It covers ring tone, volume, hold recall, popup,
 * divert and float settings, plus display data and toggle commands. It is disposable and has
 * Subscribe and UnSubscribe. ToDto produces a CdtUserExtension, the type that
 * ICdtExtensionService.SaveAsync accepts. GetNextAppearance picks an ICdtExtensionAppearanceModel
 * from a set of pages.
 */
using DrameNix.Common.DialPadState;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.Events;
using JetBrains.Annotations;
using QuabeVia.Components.DialBoard.Button.AdvancedSettings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using DrameNix.Common.Components.Audio;
using QuabeVia.Components.ProfileModel;
using DrariRia.Dto;

namespace QuabeVia.Components.Cdt
{
    /// <summary>
    /// IDisposable, so whoever owns an instance is responsible for disposing it.
    /// </summary>
    public interface ICdtExtensionViewModel : IAppearanceExtension<ICdtExtensionAppearanceModel>, IDisposable
    {
        long Id { get; }

        /// <summary>
        /// UserId is an int, while Id and ExtensionId are longs.
        /// </summary>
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

        /// <summary>
        /// Registration and provisioning status are pushed in through these update methods, and
        /// IsProvisioned itself is read-only.
        /// </summary>
        void UpdateRegistrationStatus(bool registered);
        bool IsPrimary { get; set; }
        string SocketId { get; set; }
        bool IsOutboundChannel { get; }

        void Subscribe();

        string FirmLineDisplayName { get; }
        string DisplayName { get; }
        string DirectInwardDial { get; }
        bool IsProvisioned { get; }
        void UpdateProvisionedStatus(bool onLayout);

        
        bool Divert { get; set; }

        ICdtExtensionAppearanceModel GetNextAppearance(IEnumerable<IPage> pages);

        
        /// <summary>
        /// The current and previous divert targets are both settable, so the prior value can be
        /// kept next to the new one.
        /// </summary>
        string DivertTarget { get; set; }

        string PreviousDivertTarget { get; set; }

        /// <summary>
        /// The setter allows the whole collection to be replaced, not only its items.
        /// </summary>
        ObservableCollection<string> DivertTargetList { get; set; }

        /// <summary>
        /// The forward settings are read-only here, with the no-answer ring count kept as an int.
        /// </summary>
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

        void UnSubscribe();
        /// <summary>
        /// Converts this view model to the CdtUserExtension DTO.
        /// </summary>
        CdtUserExtension ToDto();

        ButtonRecordingOption ButtonRecordingOption { get; }
    }
}
