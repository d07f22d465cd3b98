/*
 * Presents one cloud dial tone line appearance as a CloudHub call well. Sync copies the line's
 * state into labels, info strings, icons and capability flags, and returns flags that tell the
 * caller whether to repaint the UI or rebuild navigators. Button presses go to the CdtManager or
 * the line appearance, and the privacy and recording toggles are posted to the dispatcher. When
 * the call has legs, split mode lets the user step through the parent connection and its children
 * via SelectedChild. Sync then shows the selected leg, and GenerateNavigators offers previous,
 * next and drop. GenerateNavigators reads the flags that Sync sets, so Sync must run first for the
 * navigators to match current state.
 */
using System;
using System.Linq;
using C9Logging.Contracts;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.CallWellDialPad;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9CloudHub.Contracts;
using static C9CloudHub.Contracts.CloudHubSettings;
using C9CloudHub.Contracts.Elements;
using C9CloudHub.Contracts.Elements.CallWells;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Modes;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Navigators;
using C9CloudHub.Elements.Navigators;
using C9CallTypes.CloudDialTone.CallWell;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.Concurrency;
using C9StateMachine;
using Prism.Mvvm;

namespace C9CloudHub.Elements.CallWells
{
    public class CloudDialToneCloudHubCallWell
        : CloudHubCallDurationAwareCallWellBase<CloudDialToneCallWellItem>
        ,
        ICloudHubPrivacyAware
        ,
        ICloudHubHoldable
        ,
        ICloudHubMuteable
        ,
        ICloudHubCallWellToggle
        , ICdtSplittableConferenceCloudHubCallWell
        , ICloudHubUpdateCdtExclusiveHold
        , ICloudHubCallWellCacheItem
    {
        /// <summary>
        /// Last line appearance state seen by Sync, compared with Equals; any change raises
        /// RefreshNavigators because hold and toggle options depend on state.
        /// </summary>
        private CdtState _lastState;
        /// <summary>
        /// Capability flags written by Sync and read by GenerateNavigators, which shows a blank
        /// navigator wherever a flag is false.
        /// </summary>
        protected bool CanConfHold;
        protected bool CanTransferHold;
        protected bool CanToggle;

        /// <summary>
        /// Pieces of Info2: barging alone gives "BARGE", barging while recording gives "BRG | REC",
        /// recording alone gives "REC", and neither gives an empty string.
        /// </summary>
        private const string REC = "REC";
        private const string BRG = "BRG";
        private const string BARGE = "BARGE";

        /// <summary>
        /// Mode seen on the last Sync, so that switching in or out of recording-on-demand mode
        /// repaints even when privacy and icon are unchanged.
        /// </summary>
        private bool _isRecordingOnDemandMode;

        private string _peerSurnames = string.Empty;

        public CloudDialToneCloudHubCallWell(ILogService logService, CloudDialToneCallWellItem callWellItem, 
            ICloudHubService cloudHubService, ITaskFactory taskFactory
            )
            : base(logService, callWellItem, 
                  cloudHubService, taskFactory
                  )
        {
            // Sync later keeps RightIcon and IsMuted in step with the line appearance.
            RightIcon = IsMuted ? Icon.MuteButtonOn : Icon.MuteButtonOff;
            // Split mode is possible only for calls whose item reports legs; GenerateNavigators
            // picks its whole layout from this flag.
            AllowSplitMode = callWellItem.HasLegs;
        }

        public bool IsPrivate
        {
            get; private set;
        }

        public bool IsMuted
        {
            get; private set;
        }

        /// <summary>
        /// Used to switch between legs within a split conference call
        /// </summary>
        public IConnection SelectedChild { get; set; }

        /// <summary>
        /// Each value is derived fresh, compared with the cached copy, and only a change ORs in a
        /// flag, so NoRefresh means nothing visible changed. Text and icon changes give RefreshUi,
        /// and state or capability changes give RefreshNavigators.
        /// </summary>
        public override CloudHubCallWellSyncResult Sync(ICloudHubService cloudHubService)
        {
            CloudHubCallWellSyncResult result = CloudHubCallWellSyncResult.NoRefresh;

            if (IsReady != Underlying.IsReady)
            {
                IsReady = Underlying.IsReady;
                result |= CloudHubCallWellSyncResult.RefreshUi;
            }

            // With no line appearance only IsReady is synced and every other cached value is left
            // as it was.
            if (Underlying.LineAppearance != null)
            {
                if (!Equals(Underlying.LineAppearance.State, _lastState))
                {
                    _lastState = Underlying.LineAppearance.State;
                    result |= CloudHubCallWellSyncResult.RefreshNavigators;
                }

                // With no selected child, or one without an underlying, the whole call is shown;
                // otherwise the else branch shows the selected conference leg.
                if(SelectedChild?.Underlying == null)
                {
                    var newLabel = Underlying.LineAppearance.FarendName;
                    if (Label != newLabel)
                    {
                        Label = newLabel;
                        result |= CloudHubCallWellSyncResult.RefreshUi;
                    }

                    var newIsPrivate = Underlying.LineAppearance.ShowPrivacyLock;
                    var isRecordingOnDemandMode = CloudHubService.ModeFactory.CurrentMode.Mode == CloudHubMode.RecordingOnDemand;

                    // normally this would be set in the default icon case when(expected) non-recording on demand private call scenario
                    // but because we use default icon as a blank icon in recordingOnDemand mode we want to avoid prematurely setting the default icon
                    // when in recordingOnDemand mode. When the user switches back to normal mode, the default icon changes accordingly
                    // for non-recordingOnDemand mode scenarios. 
                    var recordOnDemandEnabledForButton = Underlying.CdtManager.RecordingOnDemandService.RecordingOnDemandEnabledForButton(Underlying.LineAppearance) && isRecordingOnDemandMode;

                    // Icon priority: recording-on-demand enabled for this button while in that
                    // mode gives DefaultIcon; otherwise a private call gives PrivacyLockOn;
                    // otherwise PrivacyLockOff if the privacy service is on, else DefaultIcon.
                    var newLeftIcon = recordOnDemandEnabledForButton
                        ? Icon.DefaultIcon // ICloudHubDecorator has to work it's magic for these users
                        : newIsPrivate 
                            ? Icon.PrivacyLockOn 
                            : Underlying.CdtManager.PrivacyService.IsPrivacyEnabled
                                ? Icon.PrivacyLockOff 
                                : Icon.DefaultIcon;

                    if (IsPrivate != newIsPrivate || LeftIcon != newLeftIcon || _isRecordingOnDemandMode != isRecordingOnDemandMode)
                    {
                        _isRecordingOnDemandMode = isRecordingOnDemandMode;
                        IsPrivate = newIsPrivate;
                        LeftIcon = newLeftIcon;
                        result |= CloudHubCallWellSyncResult.RefreshUi;
                    }

                    // Recording counts only when the line appearance implements
                    // IRecordingOnDemandAware and reports recording on.
                    var recording = Underlying.LineAppearance is IRecordingOnDemandAware underlying && underlying.RecordingOnDemand;

                    var peers = Underlying.LineAppearance.ActivePeersFromSoSession;
                    // A null peer list is treated as no barge.
                    var barging = peers?.Any() ?? false;
                    var newInfo2 = (barging && !recording ? BARGE : string.Empty) + (barging && recording ? $"{BRG} | " : string.Empty) + (recording ? REC : string.Empty);

                    if (Info2 != newInfo2)
                    {
                        Info2 = newInfo2;
                        result |= CloudHubCallWellSyncResult.RefreshUi;
                    }

                    var newRightIcon = Underlying.LineAppearance.IsMuted ? Icon.MuteButtonOn : Icon.MuteButtonOff;

                    if (IsMuted != Underlying.LineAppearance.IsMuted || RightIcon != newRightIcon)
                    {
                        IsMuted = Underlying.LineAppearance.IsMuted;
                        RightIcon = newRightIcon;
                        result |= CloudHubCallWellSyncResult.RefreshUi;
                    }


                    // Transfer hold is offered only when the line allows it, no CDT exclusive hold
                    // is active, and the call cannot be split.
                    var newCanTransferHold = Underlying.LineAppearance.CanTransferHold && !cloudHubService.Storage.IsCdtExclusiveHold && !AllowSplitMode;

                    if (CanTransferHold != newCanTransferHold)
                    {
                        CanTransferHold = newCanTransferHold;
                        result |= CloudHubCallWellSyncResult.RefreshNavigators;

                    }

                    // Active peer surnames win; when they are null or empty the far-end number is
                    // shown instead.
                    string peerName = !string.IsNullOrEmpty(Underlying.LineAppearance.ActivePeerSurnames) ? Underlying.LineAppearance.ActivePeerSurnames : Underlying.LineAppearance.FarendNumber;

                    var newInfo1 = peerName;

                    if (Info1 != newInfo1)
                    {
                        Info1 = newInfo1;
                        result |= CloudHubCallWellSyncResult.RefreshUi;
                    }

                    var extension = Underlying.LineAppearance.ExtensionViewModel.ExtensionNumber;
                    // The bare instance id; GetExtensionInfo adds the "x" separator, unlike the
                    // leg branch below, whose format string carries it.
                    var instanceString = string.Format("{0}", Underlying.LineAppearance.InstanceId);
                    var newInfo3 = string.Empty;
                    // Info3 stays empty until the well is ready, so a not-ready well shows no
                    // extension.
                    if (IsReady)
                    {
                        newInfo3 = GetExtensionInfo(extension, instanceString);
                    }

                    if (Info3 != newInfo3)
                    {
                        Info3 = newInfo3;
                        result |= CloudHubCallWellSyncResult.RefreshUi;
                    }
                }
                else
                {
                    // The selected child's underlying must be an ICdtExtensionAppearanceModel; any
                    // other type makes this cast throw InvalidCastException.
                    ICdtExtensionAppearanceModel selectedChildUnderLying =(ICdtExtensionAppearanceModel) SelectedChild.Underlying;
                    var newLabel = selectedChildUnderLying.LegFarendName;
                    if(Label != newLabel)
                    {
                        Label = newLabel;
                        result |= CloudHubCallWellSyncResult.RefreshUi;
                    }
                    // While a leg is selected transfer hold is forced off, set directly without
                    // raising a refresh flag.
                    CanTransferHold = false;
                    var newInfo1 = selectedChildUnderLying.LegFarendNumber;
                    if (Info1 != newInfo1)
                    {
                        Info1 = newInfo1;
                        result |= CloudHubCallWellSyncResult.RefreshUi;
                    }
                    var extension = selectedChildUnderLying.ExtensionViewModel.ExtensionNumber;
                    var instanceString = string.Format("x{0}", selectedChildUnderLying.InstanceId);
                    var newInfo3 = string.Empty;
                    if (IsReady)
                    {
                        // For example, extension "1234" and instance 2 give "1234x2".
                        newInfo3 = $"{extension}{instanceString}";
                    }

                    if(Info3 != newInfo3)
                    {
                        Info3 = newInfo3;
                        result |= CloudHubCallWellSyncResult.RefreshUi;
                    }

                    // Navigation limits follow the selected child's position among the parent and
                    // its children; a change raises RefreshNavigators so the previous and next
                    // buttons update.
                    var newCanGoPrevious = GetCanGoPrevious();
                    var newCanGoNext = GetCanGoNext();

                    if (CanGoPrevious != newCanGoPrevious)
                    {
                        CanGoPrevious = newCanGoPrevious;
                        result |= CloudHubCallWellSyncResult.RefreshNavigators;
                    }

                    if (CanGoNext != newCanGoNext)
                    {
                        CanGoNext = newCanGoNext;
                        result |= CloudHubCallWellSyncResult.RefreshNavigators;
                    }

                    // A selected leg always shows the emphasized active icon on the left.
                    var newLeftIcon = Icon.CdtActiveEmphasized;
                    if (LeftIcon != newLeftIcon)
                    {
                        LeftIcon = newLeftIcon;
                        result |= CloudHubCallWellSyncResult.RefreshUi;
                    }

                    // A leg with an inactive gateway shows no mute icon; otherwise the icon
                    // reflects the leg's far-end mute.
                    var newRightIcon = selectedChildUnderLying.IsGatewayActive ? selectedChildUnderLying.IsFarendMuted ? Icon.MuteButtonOn : Icon.MuteButtonOff : Icon.DefaultIcon;
                    if (RightIcon != newRightIcon)
                    {
                        RightIcon = newRightIcon;
                        result |= CloudHubCallWellSyncResult.RefreshUi;
                    }
                }

                // Conference hold is computed for both the whole call and a selected leg, and an
                // exclusive hold in storage suppresses it.
                var newCanConfHold = Underlying.LineAppearance.CanConferenceHold && !cloudHubService.Storage.IsCdtExclusiveHold;
                if (CanConfHold != newCanConfHold)
                {
                    CanConfHold = newCanConfHold;
                    result |= CloudHubCallWellSyncResult.RefreshNavigators;
                }

                // Device toggling is offered only when the line is all-busy or idle.
                var newCanToggle = Underlying.LineAppearance.State.IsAllBusy || Underlying.LineAppearance.State.IsIdle;

                if (CanToggle != newCanToggle)
                {
                    CanToggle = newCanToggle;
                    result |= CloudHubCallWellSyncResult.RefreshNavigators;
                }
            }
            
            return result;
        }

        /// <summary>
        /// In the Leg1Supervisor state machine (the conference leg one that holds the leg twos), shows "multi" when any second conference leg is on a
        /// different extension, and the plain extension otherwise. Other states give extension,
        /// "x", instance, for example "1234x2".
        /// </summary>
        protected virtual string GetExtensionInfo(string extension, string instanceString)
        {
            var lineAppearance = Underlying.LineAppearance;
            // With no leg twos, Any is false and the plain extension is returned.
            return lineAppearance.StateMachine == CloudDialToneStateMachine.Leg1Supervisor
                ? lineAppearance.ConferenceLegTwos.Any(x => x.ExtensionViewModel.ExtensionNumber != extension)
                    ? "multi"
                    : extension
                : extension + "x" + instanceString;
        }

        /// <summary>
        /// Acts on press only. Split mode is checked first, then recording, then privacy, so in
        /// split mode the left button only leaves split mode.
        /// </summary>
        public override void CloudHubLeftCallWellPress(ICloudHubService cloudHubService, bool isPressed)
        {
            if (isPressed)
            {
                var isPrivacyEnabled = Underlying.CdtManager.PrivacyService.IsPrivacyEnabled;
                var recordingOnDemandEnabledForButton = Underlying.CdtManager.RecordingOnDemandService.RecordingOnDemandEnabledForButton(Underlying.LineAppearance);
                var isPrivacyKeyEnabled = Underlying.LineAppearance.PushToTalk;
                var isRecordingOnDemandMode = cloudHubService.ModeFactory.CurrentMode.Mode == CloudHubMode.RecordingOnDemand;
                if (SplitMode)
                {
                    Reset();

                    // RefreshNavigators is forced because leaving split mode swaps the navigator
                    // layout even when no synced value changed.
                    var actualPageResult = Sync(cloudHubService) | CloudHubCallWellSyncResult.RefreshNavigators;
                    cloudHubService.ModeFactory.CurrentMode.RepaintCurrentCallWell(cloudHubService, this, actualPageResult);
                }
                else if (recordingOnDemandEnabledForButton && (isRecordingOnDemandMode || !isPrivacyEnabled)
                    && Underlying.LineAppearance is IRecordingOnDemandAware recordingOnDemandAware)
                {
                    // The mode and enablement values were captured before posting, so the queued
                    // action uses the state at press time.
                    cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        recordingOnDemandAware.ToggleRecording(ToggleRecordingFrom.Cloudhub, true);

                        //*only* this should have the side effect of sending us back to Mode 1
                        if (isRecordingOnDemandMode)
                        {
                            cloudHubService.ModeFactory.SwitchMode(CloudHubMode.Mode1);
                        }
                    }));
                }
                else if(isPrivacyEnabled && isPrivacyKeyEnabled)
                {
                    // Privacy is toggled only when the privacy service is on and the line's
                    // PushToTalk flag is set.
                    cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Underlying.LineAppearance.TogglePrivacy();
                    }));
                }
            }
        }

        /// <summary>
        /// Acts on press only. In split mode it flips far-end mute of the selected leg, and only if
        /// that leg's gateway is active; otherwise it toggles mute on the whole line.
        /// </summary>
        public override void CloudHubRightCallWellPress(ICloudHubService cloudHubService, bool isPressed)
        {
            if (!isPressed)
            {
                return;
            }

            if (SplitMode)
            {
                if (
                    SelectedChild?.Underlying is ICdtExtensionAppearanceModel selectedConferenceLeg &&
                    selectedConferenceLeg.IsGatewayActive
                )
                {
                    // Passes the inverse of the leg's current far-end mute, so each press
                    // alternates the state.
                    Underlying.CdtManager.ToggleConferenceFarEndMute(selectedConferenceLeg, !selectedConferenceLeg.IsFarendMuted, InvokeSource.Hardware);
                }

            }
            else
            {
                Underlying.CdtManager.ToggleMute(Underlying.LineAppearance);
            }
        }

        /// <summary>
        /// Special case device handling suppresses spurious volume control changes
        /// </summary>
        /// <param name="cloudHubService"></param>
        /// <param name="target"></param>
        public void ToggleDevice(ICloudHubService cloudHubService, AudioDeviceTarget target)
        {
            // Returns without invoking when the storage's SelectedCallWell equals the requested
            // target.
            if (cloudHubService.Storage.SelectedCallWell == target)
            {
                return;
            }

            //telling the state machine to toggle device...
            Underlying.LineAppearance.Invoke(CloudDialToneInvokeMode.CycleDevice, target, HardwareType.CloudHub);
        }

        public void HoldButtonPress(ICloudHubService cloudHubService)
        {
            // Hold needs both an all-busy state and CanHold; a null line appearance counts as not
            // busy.
            if((Underlying.LineAppearance?.State.IsAllBusy ?? false) && Underlying.LineAppearance.CanHold)
            {
                Underlying.CdtManager.HoldCall(Underlying.LineAppearance, InvokeSource.Hardware);
            }
        }

        public void SetSelectedUnderlying(IConnectionUnderlying underlying)
        {
            // Matching the parent's underlying selects the parent, cast as IChildConnection.
            // Matching a child's underlying selects that child. If neither gives a result, the
            // fallback below selects the parent connection.
            var result =  underlying != Underlying.Connection.Underlying
                ? Underlying.Connection.Children.FirstOrDefault(c => c.Underlying == underlying)
                : Underlying.Connection as IChildConnection;

            SelectedChild = result ?? Underlying.Connection;
        }

        public void ResetSelectedUnderlying()
        {
            SelectedChild = null;
        }

        protected override int VolumeStep
        {
            get
            {
                // With MaxVolume at 30, a step of 3 is a tenth of the range.
                return 3;
            }
        }

        /// <summary>
        /// reset quality of life methods
        /// </summary>
        /// <param name="cloudHubService"></param>
        public override void ReleaseButtonPress(ICloudHubService cloudHubService)
        {
            // Only the standard click handler mode is restored on release; a null line appearance
            // does nothing.
            if (Underlying.LineAppearance?.ClickHandlerMode.IsStandard ?? false)
            {
                Underlying.LineAppearance.Invoke(CloudDialToneInvokeMode.Standard, null, HardwareType.CloudHub);
            }
        }

        public override bool IsMatched(IDialPadItem item)
        {
            // Items that are not ICdtDialPadItem never match; otherwise the item is compared with
            // the line appearance using ==.
            var cdtItem = item as ICdtDialPadItem;
            return cdtItem != null && Underlying.LineAppearance == cdtItem;
        }

        protected override int GetVolume(ICloudHubService cloudHubService)
        {
            // Returns 0 when either the underlying or its line appearance is null.
            return Underlying?.LineAppearance?.GetVolume() ?? 0;
        }

        protected override void SetVolume(ICloudHubService cloudHubService, int volume, bool increasing)
        {
            // Nothing is set when the line appearance is missing; the increasing flag does not
            // affect the value passed on.
            if (Underlying.LineAppearance != null)
            {
                Underlying.LineAppearance.SetVolume(volume);
            }
        }

        protected override int MaxVolume
        {
            get { return 30; }
        }

        public bool SyncSelectedItem(ICloudHubService cloudHubService, ICdtSplittableConferenceCloudHubCallWell previousItem)
        {
            // Carries the selected leg over from the previous call well only when both allow split
            // mode, the previous one was in split mode, and both wrap the same connection
            // underlying. SplitMode on this instance is left unchanged, and the return value is
            // false on both paths.
            if (
                previousItem is CloudDialToneCloudHubCallWell previousCallWell
                && AllowSplitMode
                && previousItem.AllowSplitMode
                && previousItem.SplitMode
                && previousCallWell.Underlying.Connection.Underlying == Underlying.Connection.Underlying
            )
            {
                var newSelectedUnderlying = previousCallWell.SelectedChild?.Underlying;

                SetSelectedUnderlying(newSelectedUnderlying);

                return false;
            }

            return false;
        }

        public void Reset()
        {
            SplitMode = false;
            ResetSelectedUnderlying();
        }

        public bool SplitMode { get; set; }


        public bool AllowSplitMode { get; set; }

        public bool CanGoPrevious { get; set; }

        public bool CanGoNext { get; set; }

        protected bool GetCanGoPrevious()
        {
            // Previous is unavailable only when the parent connection itself is selected.
            return SelectedChild != Underlying.Connection;
        }

        protected bool GetCanGoNext()
        {
            // Next is unavailable when the last child is selected, or when there are no children
            // and nothing is selected, since LastOrDefault then returns null.
            return SelectedChild != Underlying.Connection.Children.LastOrDefault();
        }

        public void GoPreviousChild()
        {
            // The parent is not in Children, so its index is -1. Index -1 or 0 selects the parent;
            // index k selects child k-1.
            var index = Underlying.Connection.Children.OfType<IConnection>().ToList().IndexOf(SelectedChild);
            SelectedChild = index > 0 ? Underlying.Connection.Children.ElementAt(index - 1) : Underlying.Connection;
        }

        public void GoNextChild()
        {
            var index = Underlying.Connection.Children.OfType<IConnection>().ToList().IndexOf(SelectedChild);
            // From the parent (index -1) Next moves to the first child. From the last child
            // ElementAt would throw, so callers rely on CanGoNext.
            if(index == -1)
            {
                SelectedChild = Underlying.Connection.Children.FirstOrDefault();
            }
            else
            {
                SelectedChild = Underlying.Connection.Children.ElementAt(index + 1);
            }
        }

        public override ICloudHubLed ToCloudHubLed(DrameNix.Common.Components.Audio.DeviceUsableMode mode, ICloudHubStorage storage)
        {
            // Defaults to the Idle LED; device modes other than Usable and NotUsable keep it.
            var connectionState = Underlying.LineAppearance.ToCdtConnectionState(Underlying.CdtManager, storage);

            var result = CloudHubSettings.CloudHubLeds[ConnectionStateKey.Idle];

            switch (mode)
            {
                case DeviceUsableMode.Usable:
                    // Mute takes priority over call state; IsMuted is the value cached by the last
                    // Sync.
                    if (IsMuted)
                    {
                        result = CloudHubSettings.CloudHubLeds[ConnectionStateKey.Muted];
                    }
                    else if(connectionState.IsConnectionStateIBusy || connectionState.IsConnectionStateRing || connectionState.IsConnectionStateAllBusy)
                    {
                        result = CloudHubSettings.CloudHubLeds[ConnectionStateKey.Ring];
                    }
                    break;
                case DeviceUsableMode.NotUsable:
                    result = CloudHubSettings.CloudHubLeds[ConnectionStateKey.Offline];
                    break;
            }

            return result;
        }

        /// <summary>
        /// Three layouts. A call that cannot split shows device, conference and transfer. A
        /// splittable call outside split mode shows device, callers and conference-add. In split
        /// mode the well shows previous, next and drop.
        /// </summary>
        public override ICloudHubPageNavigators GenerateNavigators()
        {
            ICloudHubPageNavigator primaryNavigator;
            ICloudHubPageNavigator secondaryNavigator;
            ICloudHubPageNavigator tertiaryNavigator;

            if (!AllowSplitMode)
            {
                primaryNavigator = CanToggle ? CloudHubDeviceNavigator.Instance : CloudHubBlankNavigator.Instance;
                secondaryNavigator = CanConfHold ? CloudHubCloudDialToneConferenceNavigator.Instance : CloudHubBlankNavigator.Instance;
                tertiaryNavigator = CanTransferHold ? CloudHubCloudDialToneTransferNavigator.Instance : CloudHubBlankNavigator.Instance;

                return new CloudHubPageNavigators(primaryNavigator, secondaryNavigator, tertiaryNavigator);
            }
            
            if (!SplitMode)
            {
                primaryNavigator = CanToggle ? CloudHubDeviceNavigator.Instance : CloudHubBlankNavigator.Instance;
                secondaryNavigator = CanConfHold ? CloudHubCloudDialToneConferenceAddNavigator.Instance : CloudHubBlankNavigator.Instance;
                // The callers navigator always sits in the middle slot, which is how the user
                // enters split mode.
                return new CloudHubPageNavigators(primaryNavigator, CloudHubCloudDialToneCallersNavigator.Instance, secondaryNavigator);
            }
            var tertiaryNavigator2 = CanGoPrevious ? CloudHubCloudDialTonePreviousNavigator.Instance : CloudHubBlankNavigator.Instance;
            var secondaryNavigator2 = CanGoNext ? CloudHubCloudDialToneNextNavigator.Instance : CloudHubBlankNavigator.Instance;

            // Drop is blank while the parent is selected, so only a leg can be dropped.
            var primaryNavigator2 = SelectedChild == Underlying.Connection ? CloudHubBlankNavigator.Instance : CloudHubCloudDialToneDropNavigator.Instance;

            // Arguments go in the order previous, next, drop, despite the local names.
            return new CloudHubPageNavigators(tertiaryNavigator2, secondaryNavigator2, primaryNavigator2);
        }

        public void EnterSplitMode()
        {
            // Starts navigation at the parent connection, so Previous is unavailable until the
            // user moves to a child.
            SetSelectedUnderlying(Underlying.Connection.Underlying);
            SplitMode = true;
        }

        public void Drop()
        {
            // Requires a selected child whose underlying is a leg model; GenerateNavigators hides
            // drop while the parent is selected.
            var underlying = (ICdtExtensionAppearanceModel)SelectedChild.Underlying;
            underlying.CdtManager.SplitLeg(underlying, InvokeSource.Hardware);
            // After the split, the well leaves split mode and clears the selection.
            Reset();
        }

        public override bool AllowGetDialPadDevice => true;

    }
}
