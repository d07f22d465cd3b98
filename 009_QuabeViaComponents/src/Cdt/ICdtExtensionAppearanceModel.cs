/*
 * Declares one Cdt call appearance as seen by the view and by callers that drive calls. It pairs
 * in both directions with an ICdtSpeedDialViewModel through Link and UnLink, and with an
 * ICdtBoxOnDialPadItem through BoxOn, UnboxOn and BoxedOnWrapper. It also exposes its own
 * CloudDialToneStateMachine, its far-end data, its sessions and participants, and its mute,
 * privacy and recording flags. Conferences are modelled as links between appearances of this same
 * type, through ConferenceLegOne and ConferenceLegTwos. ToCdtConnectionState turns the appearance
 * into an IConnectionState when given an ICdtManager.
 */
using DalbeDex.Common.Models;
using DrariRia.Dto;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.Models;
using DrameNix.Common.Events;
using DrameNix.Common.Models;
using C9StateMachine;
using QuabeVia.Components.DialBoard.Button.AdvancedSettings;
using QuabeVia.Components.UserInterface.SettingsPages;
using System;
using System.Collections.Generic;
using C9Media;
using MineTra.Contracts;
using DrameNix.Common;
using DrameNix.Common.Components.Core.Logger;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.CallWell;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Configuration;
using DrameNix.Common.Components.Ringer.UiRinger;
using JetBrains.Annotations;
using DrameNix.Contracts;
using DrameNix.Contracts.Gateway;
using QuabeVia.Components.DialBoard.Button;
using Google.Protobuf;
using Prism.Events;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using MineTra.Contracts.Gateway.Models;
using DalbeDex.Common.Components.Services.DirectoryServices;
using DrameNix.Common.Components.Commands;
using DrameNix.Common.Modularity;
using Keypad = DrameNix.Common.DialPadState.CallConnections.Keypad;
using Window = DrameNix.Common.Components.Core.Window;
using c9mobilecollect;
using DalbeDex.Common;
using DrameNix.Common.Components.Gateway.Meetings;
using DrameNix.Common.Components.Pagination.Events;
using DrameNix.Common.Extensions;
using DrameNix.Common.Services;
using DrameNix.Common.Views;
using QuabeVia.AppInstances.Trader.Base;
using QuabeVia.AppInstances.Trader.Contracts;
using QuabeVia.Components.ProfileModel;
using QuabeVia.Components.SpeedDialDisplayStates;
using QuabeVia.Components.StateAugmenters;
using QuabeVia.Components.UserInterface.Views;
using QuabeVia.Modularity;
using QuabeVia.Modularity.ChildWindows;
using QuabeVia.Views;
using GongSolutions.Wpf.DragDrop.Utilities;
using InvokeSource = DrameNix.Common.DialPadState.InvokeSource;

namespace QuabeVia.Components.Cdt
{
    /// <summary>
    /// Combines the IAppearance contract, typed to ICdtExtensionViewModel, with ICdtStateHolder and
    /// ICdtDialPadItem, so one object serves as an extension's appearance and as a dial pad item.
    /// </summary>
    public interface ICdtExtensionAppearanceModel : IAppearance<ICdtExtensionViewModel>, ICdtStateHolder, ICdtDialPadItem
    {
        ICommand BargeAndBoxOnCommand { get; }

        BoxOnInfo BoxOnInfo { get; set; }

        IAudioDeviceManager AudioDeviceManager { get; }

        void Register();
        /// <summary>
        /// The device target and hardware type are nullable, so a caller may leave the device
        /// choice unset. boxOn defaults to false.
        /// </summary>
        void Invoke(CloudDialToneInvokeMode invokeMode, AudioDeviceTarget? audioDeviceTarget, HardwareType? hardwareType, bool boxOn = false);

        ICommand ShowAdvancedSettingsCommand { get; }

        ICommand TogglePrivacyCommand { get; }
        bool Privacy { get; set; }

        /// <summary>
        /// Privacy for the unsupervised case is read through this method, separate from the
        /// settable Privacy property.
        /// </summary>
        bool GetUnsupervisedPrivacy();

        bool ShowPrivacyLock { get; set; }
        ClickHandlerMode ClickHandlerMode { get; set; }

        /// <summary>
        /// Mirrors ICdtSpeedDialViewModel.Link, which takes this type from the other side.
        /// SpeedDial is the matching read-only property.
        /// </summary>
        void Link(ICdtSpeedDialViewModel connection);
        void UnLink();

        ICdtSpeedDialViewModel SpeedDial { get; }

        CdtState PreviousState { get; }

        bool ShouldRememberDevice { get; set; }
        bool IsHoldRecall { get; }

        /// <summary>
        /// CallHoldStartTime is read-only, while CallDurationStartTime below can be set by callers.
        /// </summary>
        DateTime CallHoldStartTime { get; }
        DateTime CallDurationStartTime { get; set; }

        bool CanHold { get; }
        bool CanTransferHold { get; }
        bool CanConferenceHold { get; }

        /// <summary>
        /// FarendNumber and LegFarendNumber are read-only. PreConnectedFarendNumber is settable, so
        /// a number can be stored before connection.
        /// </summary>
        string FarendNumber { get; }

        CdtFarEndUserInformation FarEndUserInformation { get; }

        string FarendName { get; }

        string LegFarendNumber { get; }

        string PreConnectedFarendNumber { get; set; }

        string LegFarendName { get; }

        bool IsGatewayActive { get; }

        bool IsMuted { get; set; }
        bool IsFarendMuted { get; set; }

        bool IsPrimary { get; }

        bool DeviceToggling { get; set; }

        /// <summary>
        /// Nullable, so "no cached volume" is distinct from a cached volume of zero.
        /// </summary>
        int? CachedVolume { get; set; }

        string RecordingFile { get; set; }

        string PostDial { get; set; }

        bool IsPeerPrivate { get; set; }
        bool HasActivePeersFromSoSession { get; }
        bool HasActivePeersFromMeeting { get; }

        CloudDialToneStateMachine StateMachine { get; }

        /// <summary>
        /// Each sequence has a matching HasActivePeersFrom flag above.
        /// </summary>
        IEnumerable<Session> ActivePeersFromSoSession { get; }
        IEnumerable<Session> ActivePeersFromMeeting { get; }

        ObservableCollection<Session> Participants { get; }

        SocketObject LastReceivedSo { get; set; }

        Session GatewaySession { get; }
        Session ConferenceSession { get; }

        Session Me { get; set; }

        /// <summary>
        /// One appearance is held as leg one and a list as leg twos, so a single leg one can relate
        /// to several leg twos.
        /// </summary>
        ICdtExtensionAppearanceModel ConferenceLegOne { get; set; }

        IList<ICdtExtensionAppearanceModel> ConferenceLegTwos { get; }

        string AppearanceInstanceLabel { get; }
        string CallWellAppearanceInstanceLabel { get; }

        /// <summary>
        /// The settings arrive as one CdtLineAppearanceSettings object rather than as separate
        /// properties.
        /// </summary>
        void ApplySettings(CdtLineAppearanceSettings settings);

        long Id { get; }

        ObservableCollection<ButtonUser> ButtonUsers { get; }

        ICommand OpenContextMenuCommand { get; }
        ICommand SplitLegCommand { get; }
        ICommand ToggleMuteLegCommand { get; }

        ICommand UnsupervisedSplitLegCommand { get; }
        ICommand UnsupervisedToggleMuteLegCommand { get; }

        bool SplitConference { get; set; }

        bool PushToTalk { get; }

        void TogglePrivacy();

        void TogglePrivacyGateway();

        void UpdateActivitiesOnFloat();
        /// <summary>
        /// The span is a plain int, and the signature states no unit.
        /// </summary>
        void StartTransferHoldTimer(int transferHoldTimeSpan);
        /// <summary>
        /// The flag chooses whether the stop runs on the gateway thread.
        /// </summary>
        void StopTransferHoldTimer(bool runOnGatewayThread);
        IConnectionState ToCdtConnectionState(ICdtManager cdtManager);
        
        void UnSubscribe();

        bool RecordingChanged { get; }

        ICdtBoxOnDialPadItem BoxedOnWrapper { get; set; }

        void BoxOn(ICdtBoxOnDialPadItem boxOnItem);

        void UnboxOn();

        bool IsRecordingOn { get; set; }

        ObservableCollection<ButtonUser> ActiveParticipants { get; }

        /// <summary>
        /// Peers, gateway session and recording state are passed in explicitly rather than read
        /// from this appearance's own properties.
        /// </summary>
        void UpdateWarningToneSession(IEnumerable<Session> activePeers, Session gatewaySession, bool isRecordingOn);

        bool InitiallyRecorded { get; }

        string LastKnownConferenceId { get; }

        bool JoinedUnsupervisedViaOther { get; }

        /// <summary>
        /// Two views of the same user type are exposed: a full list and a second one.
        /// </summary>
        IEnumerable<UnsupervisedOnCallUserBase> OnUnsupervisedConferenceCallUsersFull { get; }

        IEnumerable<UnsupervisedOnCallUserBase> OnUnsupervisedConferenceCallUsers { get; }

        ICommand EndUnsupervisedConferenceCommand { get; }

        /// <summary>
        /// JoinedUnsupervisedViaOther is read-only, so this method is the interface's only way to
        /// change it. forceUpdate is passed alongside the new value.
        /// </summary>
        void UpdateJoinedUnsupervisedViaOther(bool joined, bool forceUpdate);

        /// <summary>
        /// Returns one CallStatus for this appearance, while ICdtManager.GetRemoteStatus returns a
        /// sequence. CanSendRemoteStatus is a separate check.
        /// </summary>
        CallStatus GetRemoteStatus();
        bool CanSendRemoteStatus();
    }
}
