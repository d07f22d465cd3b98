/*
 * Maps a cloud dial tone line appearance onto a cloud hub call well with a label, left and right
 * icons, three info lines and three page navigators. Sync compares either the whole line
 * appearance or, in split mode, the selected conference leg against cached fields and returns ORed
 * flags. RepaintDefaultRightThenDefaultLeft covers visible text and icons, and
 * ForceRepaintContextMenu covers state and capability changes that alter the navigators. Split
 * mode moves SelectedChild between the root connection and its children: EnterSplitMode starts at
 * the root, GoPreviousChild and GoNextChild step, Drop splits the chosen leg off, and Reset
 * returns to the whole-line view. Presses and volume go to the CDT manager or the appearance, some
 * through the hub dispatcher.
 */
using System;
using System.Linq;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Contracts;
using C9StateMachine;
using QuabeVia.Components.ButtonBoard.CloudHub.Navigators;
using QuabeVia.Components.Cdt;
using QuabeVia.Components.CallWell;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.CloudHub.CallWells
{
    public class CloudDialToneCloudHubCallWell : CloudHubCallDurationAwareCallWellBase<CloudDialToneCallWellItem>, ICloudHubPrivacyAware, ICloudHubHoldable, ICloudHubMuteable, ICloudHubCallWellToggle, ICdtSplittableConferenceCloudHubCallWell, ICloudHubCallWellCacheItem
    {
        /// <summary>
        /// Last seen connection state, compared with Equals so that any state change forces the
        /// context menu to repaint.
        /// </summary>
        private CdtState _lastState;
        /// <summary>
        /// These three capabilities are cached by Sync and read by GenerateNavigators to choose
        /// between real and blank navigators.
        /// </summary>
        protected bool CanConfHold;
        protected bool CanTransferHold;
        protected bool CanToggle;

        /// <summary>
        /// These three strings make up Info2, the barge and recording status text built in Sync.
        /// </summary>
        private const string REC = "REC";
        private const string BRG = "BRG";
        private const string BARGE = "BARGE";

        /// <summary>
        /// Caches whether the hub was in recording-on-demand mode at the last Sync, so that
        /// entering or leaving that mode triggers a repaint even when the left icon is unchanged.
        /// </summary>
        private bool _isRecordingOnDemandMode;

        public CloudDialToneCloudHubCallWell(ILogService logService, CloudDialToneCallWellItem callWellItem, ICloudHubService cloudHubService, ITaskFactory taskFactory) : base(logService, callWellItem, cloudHubService, taskFactory)
        {
            RightIcon = IsMuted
                ? CloudHubSettings.Icon.Mute
                : CloudHubSettings.Icon.UnMute;
            // Split mode is offered only when the item has legs; Sync does not update this value.
            AllowSplitMode = callWellItem.HasLegs;
        }

        public bool IsPrivate { get; private set; }

        public bool IsMuted { get; private set; }

        public IConnection SelectedChild { get; set; }

        public override CloudHubCallWellSyncResult Sync(ICloudHubService cloudHubService)
        {
            var cloudHubCallWellSyncResult = CloudHubCallWellSyncResult.Nothing;
            if (IsReady != Underlying.IsReady)
            {
                IsReady = Underlying.IsReady;
                cloudHubCallWellSyncResult |= CloudHubCallWellSyncResult.RepaintDefaultRightThenDefaultLeft;
            }

            // Without a line appearance, only IsReady is synced and every other cached field keeps
            // its last value.
            var cdtConnection = (Underlying == null ? null : Underlying.LineAppearance);

            if (cdtConnection != null)
            {
                if (!Equals(cdtConnection.State, _lastState))
                {
                    _lastState = cdtConnection.State;
                    cloudHubCallWellSyncResult |= CloudHubCallWellSyncResult.ForceRepaintContextMenu;
                }

                // A null SelectedChild means the whole line is shown; otherwise the selected
                // connection's underlying is shown as a conference leg.
                var t = SelectedChild?.Underlying;

                if (t == null)
                {
                    var tempLabel = Underlying.LineAppearance.FarendName;

                    if (Label != tempLabel)
                    {
                        Label = tempLabel;
                        cloudHubCallWellSyncResult |= CloudHubCallWellSyncResult.RepaintDefaultRightThenDefaultLeft;
                    }

                    var  isPrivacyEnabled = cdtConnection.ShowPrivacyLock;
                    var isRecordingOnDemandMode = CloudHubService.ModeFactory.CurrentMode.Mode == CloudHubMode.RecordingOnDemand;

                    // The left icon is chosen in order of precedence. Recording on demand allowed
                    // for this button while the hub is in that mode gives LiveCall. Otherwise a
                    // privacy lock on this call gives Privacy, and otherwise global privacy on
                    // gives PrivacyOn, else LiveCall.
                    var icon = Underlying.CdtManager.RecordingOnDemandService.RecordingOnDemandEnabledForButton(Underlying.LineAppearance) && isRecordingOnDemandMode
                        ? CloudHubSettings.Icon.LiveCall
                        : isPrivacyEnabled
                            ? CloudHubSettings.Icon.Privacy
                            : Underlying.CdtManager.PrivacyService.IsPrivacyEnabled
                                ? CloudHubSettings.Icon.PrivacyOn
                                : CloudHubSettings.Icon.LiveCall;

                    if (IsPrivate != isPrivacyEnabled || LeftIcon != icon ||
                        _isRecordingOnDemandMode != isRecordingOnDemandMode) {
                        _isRecordingOnDemandMode = isRecordingOnDemandMode;
                        IsPrivate = isPrivacyEnabled;
                        LeftIcon = icon;
                        cloudHubCallWellSyncResult |= CloudHubCallWellSyncResult.RepaintDefaultRightThenDefaultLeft;
                    }

                    bool isRecording = (Underlying.LineAppearance as IRecordingOnDemandAware)?.RecordingOnDemand ?? false;
                    var hasPeers = Underlying.LineAppearance.ActivePeersFromSoSession?.Any() ?? false;
                    // With peers and no recording this yields "BARGE", with peers and recording
                    // "BRG | REC", with recording alone "REC", and with neither an empty string.
                    var info2 = (hasPeers && !isRecording ? BARGE : string.Empty) + (hasPeers && isRecording ? $"{BRG} | " : string.Empty) + (isRecording ? REC : string.Empty);

                    if (Info2 != info2)
                    {
                        Info2 = info2;
                        cloudHubCallWellSyncResult |= CloudHubCallWellSyncResult.RepaintDefaultRightThenDefaultLeft;
                    }

                    var tempIcon = Underlying.LineAppearance.IsMuted
                        ? CloudHubSettings.Icon.Mute
                        : CloudHubSettings.Icon.UnMute;

                    if (IsMuted != Underlying.LineAppearance.IsMuted || RightIcon != tempIcon)
                    {
                        IsMuted = Underlying.LineAppearance.IsMuted;
                        RightIcon = tempIcon;
                        cloudHubCallWellSyncResult |= CloudHubCallWellSyncResult.RepaintDefaultRightThenDefaultLeft;
                    }

                    // Transfer hold is hidden during an exclusive CDT hold and on wells that allow
                    // split mode, whose navigator layout has no transfer slot.
                    var canTransferHold = Underlying.LineAppearance.CanTransferHold && !cloudHubService.Storage.IsCdtExclusiveHold && !AllowSplitMode;

                    if (CanTransferHold != canTransferHold)
                    {
                        CanTransferHold = canTransferHold;
                        cloudHubCallWellSyncResult |= CloudHubCallWellSyncResult.ForceRepaintContextMenu;
                    }

                    var farEndNumber = Underlying.LineAppearance.FarendNumber;

                    if (Info1 != farEndNumber)
                    {
                        Info1 = farEndNumber;
                        cloudHubCallWellSyncResult |= CloudHubCallWellSyncResult.RepaintDefaultRightThenDefaultLeft;
                    }

                    var extensionNumber = Underlying.LineAppearance.ExtensionViewModel.ExtensionNumber;
                    var instanceString = $"{Underlying.LineAppearance.InstanceId}";
                    var info3 = string.Empty;

                    // Info3 stays blank until the well is ready; then GetExtensionInfo formats it.
                    if (IsReady) {
                        info3 = GetExtensionInfo(extensionNumber, instanceString);
                    }

                    if (Info3 != info3)
                    {
                        Info3 = info3;
                        cloudHubCallWellSyncResult |= CloudHubCallWellSyncResult.RepaintDefaultRightThenDefaultLeft;
                    }
                }
                else
                {
                    var leg = (ICdtExtensionAppearanceModel) t;                    
                    var tempLabel = leg.LegFarendName;

                    if (Label != tempLabel)
                    {
                        Label = tempLabel;
                        cloudHubCallWellSyncResult |= CloudHubCallWellSyncResult.RepaintDefaultRightThenDefaultLeft;
                    }

                    // Legs never offer transfer hold; this is set without a repaint flag, since
                    // the split-mode navigators do not read it.
                    CanTransferHold = false;

                    var farEndNumber = leg.LegFarendNumber;

                    if (Info1 != farEndNumber)
                    {
                        Info1 = farEndNumber;
                        cloudHubCallWellSyncResult |= CloudHubCallWellSyncResult.RepaintDefaultRightThenDefaultLeft;
                    }

                    var extensionNumber = leg.ExtensionViewModel.ExtensionNumber;
                    var instanceString = $"x{leg.InstanceId}";
                    // For example, extension "201" with leg instance 3 gives "201x3", or an empty
                    // string while not ready.
                    var info3 = !IsReady ? string.Empty : extensionNumber + instanceString;

                    if (Info3 != info3)
                    {
                        Info3 = info3;
                        cloudHubCallWellSyncResult |= CloudHubCallWellSyncResult.RepaintDefaultRightThenDefaultLeft;
                    }

                    var canGoPrevious = GetCanGoPrevious();
                    var canGoNext = GetCanGoNext();

                    if (CanGoPrevious != canGoPrevious)
                    {
                        CanGoPrevious = canGoPrevious;
                        cloudHubCallWellSyncResult |= CloudHubCallWellSyncResult.ForceRepaintContextMenu;
                    }

                    if (CanGoNext != canGoNext)
                    {
                        CanGoNext = canGoNext;
                        cloudHubCallWellSyncResult |= CloudHubCallWellSyncResult.ForceRepaintContextMenu;
                    }

                    var tempIcon = CloudHubSettings.Icon.Defaults;

                    if (LeftIcon != tempIcon)
                    {
                        LeftIcon = tempIcon;
                        cloudHubCallWellSyncResult |= CloudHubCallWellSyncResult.RepaintDefaultRightThenDefaultLeft;
                    }

                    // The right icon shows the leg's far-end mute state only while its gateway is
                    // active; otherwise it shows LiveCall.
                    tempIcon = leg.IsGatewayActive ? leg.IsFarendMuted ? CloudHubSettings.Icon.Mute : CloudHubSettings.Icon.UnMute : CloudHubSettings.Icon.LiveCall;

                    if (RightIcon != tempIcon)
                    {
                        RightIcon = tempIcon;
                        cloudHubCallWellSyncResult |= CloudHubCallWellSyncResult.RepaintDefaultRightThenDefaultLeft;
                    }
                }

                // Conference hold and toggle capability are updated in both the whole-line and the
                // leg branch.
                var canConfHold = Underlying.LineAppearance.CanConferenceHold && !cloudHubService.Storage.IsCdtExclusiveHold;

                if (CanConfHold != canConfHold)
                {
                    CanConfHold = canConfHold;
                    cloudHubCallWellSyncResult |= CloudHubCallWellSyncResult.ForceRepaintContextMenu;
                }

                // Switching the audio device is offered only when the connection is all-busy or
                // idle.
                var tempCanToggle = cdtConnection.State.IsAllBusy || cdtConnection.State.IsIdle;

                if (CanToggle != tempCanToggle)
                {
                    CanToggle = tempCanToggle;
                    cloudHubCallWellSyncResult |= CloudHubCallWellSyncResult.ForceRepaintContextMenu;
                }
            }

            return cloudHubCallWellSyncResult;
        }

        /// <summary>
        /// For a Leg1Supervisor state machine, this returns just the extension when every second
        /// leg shares it, which includes having no second legs, and "multi" otherwise. Any other
        /// state machine gets "extension x instance", for example "201" and "3" give "201x3".
        /// </summary>
        protected virtual string GetExtensionInfo(string extension, string instanceString)
        {
            if (Underlying.LineAppearance.StateMachine == CloudDialToneStateMachine.Leg1Supervisor)
            {
                var isSingleLeg = !Underlying.LineAppearance.ConferenceLegTwos.Any(x => x.ExtensionViewModel.ExtensionNumber != extension);

                if (isSingleLeg)
                {
                    return extension;       
                }

                return "multi";
            }

            return $"{extension}x{instanceString}";
        }

        /// <summary>
        /// Acts on press only and tries three cases in order. It leaves split mode, or it toggles
        /// recording when that is allowed for the button and either the hub is in
        /// recording-on-demand mode or privacy is off. Otherwise it toggles privacy when privacy
        /// and push-to-talk are both on.
        /// </summary>
        public override void CloudHubLeftCallWellPress(ICloudHubService cloudHubService, bool isPressed)
        {
            if (isPressed)
            {
                var isPrivacyEnabled = Underlying.CdtManager.PrivacyService.IsPrivacyEnabled;
                var proceedRecording = Underlying.CdtManager.RecordingOnDemandService.RecordingOnDemandEnabledForButton(Underlying.LineAppearance);
                var pushToTalk = Underlying.LineAppearance.PushToTalk;
                bool isRecordingOnDemandMode = cloudHubService.ModeFactory.CurrentMode.Mode == CloudHubMode.RecordingOnDemand;

                if (SplitMode) {
                    Reset();
                    // Reset clears SelectedChild, so this Sync takes the whole-line branch; the
                    // context menu is forced to repaint because the navigators change back.
                    var cloudHubCallWellSyncResult = Sync(cloudHubService) | CloudHubCallWellSyncResult.ForceRepaintContextMenu;
                    cloudHubService.ModeFactory.CurrentMode.RepaintCurrentCallWell(cloudHubService, this, cloudHubCallWellSyncResult);
                    return;
                }

                if (proceedRecording) {
                    if (isRecordingOnDemandMode || !isPrivacyEnabled)
                    {
                        // The appearance is captured now, so the queued action works on the
                        // appearance that was present at press time.
                        var appearance = Underlying.LineAppearance;
                        if (appearance != null)
                        {
                            cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                appearance.ToggleRecording(ToggleRecordingFrom.LocalButton, true);

                                // switch back to normal mode 
                                if (isRecordingOnDemandMode)
                                {
                                    // A recording started from recording-on-demand mode returns
                                    // the hub to normal mode once the toggle has been issued.
                                    cloudHubService.ModeFactory.SwitchMode(CloudHubMode.Normal);
                                }
                            }));
                            return;
                        }
                    }
                }

                if (isPrivacyEnabled & pushToTalk) {
                    cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() => {
                        Underlying.LineAppearance.TogglePrivacy();
                    }));
                }
            }
        }

        /// <summary>
        /// Acts on press only. In split mode it flips far-end mute on the selected leg, but only
        /// while that leg's gateway is active; otherwise it toggles mute on the whole line.
        /// </summary>
        public override void CloudHubRightCallWellPress(ICloudHubService cloudHubService, bool isPressed)
        {
            if (!isPressed)
            {
                return;
            }

            if (SplitMode)
            {
                if (SelectedChild?.Underlying is ICdtExtensionAppearanceModel l && l.IsGatewayActive)
                {
                    Underlying.CdtManager.ToggleConferenceFarEndMute(l, !l.IsFarendMuted, InvokeSource.LocalFrontend);
                }
            }
            else
            {
                Underlying.CdtManager.ToggleMute(Underlying.LineAppearance);
            }
        }

        /// <summary>
        /// Does nothing when the storage's selected call well already equals the target; otherwise
        /// it invokes the appearance in primary mode toward that device target.
        /// </summary>
        public void ToggleDevice(ICloudHubService cloudHubService, AudioDeviceTarget target)
        {
            if (cloudHubService.Storage.SelectedCallWell == target)
            {
                return;
            }

            Underlying.LineAppearance.Invoke(CloudDialToneInvokeMode.Primary, target, HardwareType.SelectOne);
        }

        public void HoldButtonPress(ICloudHubService cloudHubService)
        {
            // Hold is sent only when the appearance exists, is all-busy and reports CanHold.
            if ((Underlying.LineAppearance?.State.IsAllBusy ?? false) && Underlying.LineAppearance.CanHold)
            {
                Underlying.CdtManager.HoldCall(Underlying.LineAppearance, InvokeSource.LocalFrontend);
            }
        }

        /// <summary>
        /// Picks the root connection when the underlying matches it, or else the first child whose
        /// underlying matches. If nothing matches, null included, it falls back to the root.
        /// </summary>
        public void SetSelectedUnderlying(IConnectionUnderlying underlying)
        {
            var account = underlying == Underlying.Connection.Underlying
                ? Underlying.Connection
                : Underlying.Connection.Children.FirstOrDefault(c => (c as IConnection)?.Underlying == underlying);

            SelectedChild = account ?? Underlying.Connection;
        }

        public void ResetSelectedUnderlying()
        {
            SelectedChild = null;
        }

        public override void ReleaseButtonPress(ICloudHubService cloudHubService)
        {
            if (Underlying.LineAppearance?.ClickHandlerMode.IsStandard ?? false)
            {
                Underlying.LineAppearance.Invoke(CloudDialToneInvokeMode.Secondary, null, HardwareType.SelectOne);
            }
        }

        public override bool IsMatched(IDialPadItem item)
        {
            return item is ICdtDialPadItem cdt && Underlying.LineAppearance == cdt;
        }

        protected override int VolumeStep => 3;

        protected override int GetVolume(ICloudHubService cloudHubService)
        {
            return Underlying?.LineAppearance?.GetVolume() ?? 0;
        }

        protected override void SetVolume(ICloudHubService cloudHubService, int volume, bool increasing)
        {
            if (Underlying.LineAppearance != null)
            {
                Underlying.LineAppearance.SetVolume(volume);
            }
        }

        protected override int MaxVolume => 30;

        /// <summary>
        /// Carries the selected leg over from the previous well when both allow split mode, the
        /// previous one is in split mode and both share the same connection underlying. Only
        /// SelectedChild is copied and the method always returns false.
        /// </summary>
        public bool SyncSelectedItem(ICloudHubService cloudHubService, ICdtSplittableConferenceCloudHubCallWell previousItem)
        {
            if (previousItem is CloudDialToneCloudHubCallWell w && AllowSplitMode && previousItem.AllowSplitMode &&
                previousItem.SplitMode && w.Underlying.Connection.Underlying == Underlying.Connection.Underlying)
            {
                var t = w.SelectedChild?.Underlying;

                SetSelectedUnderlying(t);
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

        /// <summary>
        /// Previous is available whenever a child, rather than the root, is selected.
        /// </summary>
        protected bool GetCanGoPrevious()
        {
            return SelectedChild != Underlying.Connection;
        }

        /// <summary>
        /// Next is unavailable only when the last child is selected.
        /// </summary>
        protected bool GetCanGoNext()
        {
            return SelectedChild != Underlying.Connection.Children.LastOrDefault();
        }

        public void GoPreviousChild()
        {
            // The root is not in the child list and gives -1, so both the root and the first child
            // step back to the root; any later child steps to the one before it.
            var index = Underlying.Connection.Children.OfType<IConnection>().ToList().IndexOf(SelectedChild);

            SelectedChild = index <= 0 ? Underlying.Connection : Underlying.Connection.Children.ElementAt(index - 1);
        }

        public void GoNextChild()
        {
            // From the root (index -1) this moves to the first child. ElementAt throws past the
            // end, so stepping forward relies on CanGoNext being false on the last child.
            var index = Underlying.Connection.Children.OfType<IConnection>().ToList().IndexOf(SelectedChild);

            if (index == -1)
            {
                SelectedChild = Underlying.Connection.Children.FirstOrDefault();
                return;
            }

            SelectedChild = Underlying.Connection.Children.ElementAt(index + 1);
        }

        /// <summary>
        /// There are three layouts. Without split support the slots are device toggle, conference
        /// hold and transfer hold. With split support but outside split mode they are device
        /// toggle, callers and conference add. In split mode they are previous, next and drop, and
        /// drop is blank while the root is selected.
        /// </summary>
        public override ICloudHubPageNavigators GenerateNavigators()
        {
            if (!AllowSplitMode)
            {
                var left = CanToggle ? CloudHubDeviceNavigator.Instance : (ICloudHubPageNavigator)CloudHubBlankNavigator.Instance;
                var middle = CanConfHold ? CloudHubCloudDialToneConferenceNavigator.Instance : (ICloudHubPageNavigator)CloudHubBlankNavigator.Instance;
                var right = CanTransferHold ? CloudHubCloudDialToneTransferNavigator.Instance : (ICloudHubPageNavigator)CloudHubBlankNavigator.Instance;

                return new CloudHubPageNavigators(left, middle, right);
            }

            if (!SplitMode)
            {
                var left = CanToggle ? CloudHubDeviceNavigator.Instance : (ICloudHubPageNavigator)CloudHubBlankNavigator.Instance;
                var middle = CanConfHold ? CloudHubCloudDialToneConferenceAddNavigator.Instance : (ICloudHubPageNavigator)CloudHubBlankNavigator.Instance;

                return new CloudHubPageNavigators(left, CloudHubCloudDialToneCallersNavigator.Instance, middle);
            }
            else
            {
                var left = CanGoPrevious ? CloudHubCloudDialTonePreviousNavigator.Instance : (ICloudHubPageNavigator)CloudHubBlankNavigator.Instance;
                var middle = CanGoNext ? CloudHubCloudDialToneNextNavigator.Instance : (ICloudHubPageNavigator)CloudHubBlankNavigator.Instance;
                var right = SelectedChild == Underlying.Connection ? CloudHubBlankNavigator.Instance : (ICloudHubPageNavigator)CloudHubCloudDialToneDropNavigator.Instance;

                return new CloudHubPageNavigators(left, middle, right);
            }
        }

        /// <summary>
        /// The selection starts at the root connection, where previous is unavailable and the drop
        /// navigator is blank.
        /// </summary>
        public void EnterSplitMode()
        {
            SetSelectedUnderlying(Underlying.Connection.Underlying);
            SplitMode = true;
        }

        /// <summary>
        /// Drop is offered only when a child is selected. It casts that child to the concrete leg
        /// model, asks its CDT manager to split the leg off, and then resets to the whole-line
        /// view.
        /// </summary>
        public void Drop()
        {
            var t = (CdtExtensionAppearanceModel)SelectedChild.Underlying;

            t.CdtManager.SplitLeg(t, InvokeSource.LocalFrontend);
            Reset();
        }
    }
}
