/*
 * Drives one cloud hub call well for an unsupervised conference on a line appearance, in two
 * views: the whole call, and a split mode that steps through participants one at a time with an
 * extra release-all entry beyond either end. Sync copies state from Underlying.LineAppearance into
 * the well's label, info lines, icons, colour and capability flags. It returns Changed when a
 * shown value differs and ChangedNonDisplayValue when only navigation-relevant values moved.
 * Reset, EnterSplitMode and the steps into or out of the release-all entry change SelectedUser,
 * SplitMode and IsShowingReleaseAll and queue a navigator refresh that the next Sync reports once.
 * GenerateNavigators then reads SplitMode, IsShowingReleaseAll, CanToggle and CanConfHold to pick
 * the page navigators.
 */
namespace QuabeVia.Components.ButtonBoard.CloudHub.CallWells
{
    using DrameNix.Common.CallWell;
    using DrameNix.Common.Concurrency;
    using DrameNix.Common.DialPadState;
    using DrameNix.Common.DialPadState.CallConnections;
    using DrameNix.Common.DialPadState.CloudHub;
    using DrameNix.Contracts;
    using C9StateMachine;
    using QuabeVia.Components.CallWell;
    using QuabeVia.Components.Cdt;
    using QuabeVia.Components.ButtonBoard.CloudHub.Navigators;
    using System;
    using System.Linq;
    using C9Logging.Contracts;

    public class CloudDialToneCloudHubUnsupervisedConferenceCallWell : CloudHubCallDurationAwareCallWellBase<CloudDialToneUnsupervisedConferenceCallWellItem>, ICloudHubPrivacyAware, ICloudHubHoldable, ICloudHubMuteable, ICloudHubCallWellToggle, ICdtSplittableConferenceCloudHubCallWell, ICloudHubCallWellCacheItem
    {
        /// <summary>
        /// Line appearance state seen on the previous Sync; a new state is reported as
        /// ChangedNonDisplayValue, since CanToggle is derived from that state.
        /// </summary>
        private CdtState _lastState;
        /// <summary>
        /// Capability flags recomputed by Sync and read by GenerateNavigators; within this class
        /// CanTransferHold is only ever assigned false.
        /// </summary>
        protected bool CanConfHold;
        protected bool CanTransferHold;
        protected bool CanToggle;
        private const string REC = "REC";
        private const string BRG = "BRG";
        private const string BARGE = "BARGE";
        /// <summary>
        /// Hub mode seen on the previous whole-call Sync, so switching into or out of
        /// recording-on-demand mode counts as a change even when the left icon stays the same.
        /// </summary>
        private bool _isRecordingOnDemandMode;
        /// <summary>
        /// Set by Reset, EnterSplitMode and the release-all transitions of GoPreviousChild and
        /// GoNextChild; the next Sync clears it and reports ChangedNonDisplayValue once.
        /// </summary>
        private bool _queueNavigatorRefresh;

        public CloudDialToneCloudHubUnsupervisedConferenceCallWell(ILogService logService, CloudDialToneUnsupervisedConferenceCallWellItem callWellItem, ICloudHubService cloudHubService, ITaskFactory taskFactory)
            : base(logService, callWellItem, cloudHubService, taskFactory)
        {
        }

        public bool IsPrivate { get; private set; }

        public bool IsMuted { get; private set; }

        /// <summary>
        /// Participant shown in split mode; null both in the whole-call view and on the release-all
        /// entry, which Sync tells apart by IsShowingReleaseAll.
        /// </summary>
        public UnsupervisedOnCallUserBase SelectedUser { get; set; }

        /// <summary>
        /// True while split mode rests on the entry before the first and after the last
        /// participant, which Sync paints as a red End Conference well.
        /// </summary>
        public bool IsShowingReleaseAll { get; private set; }

        /// <summary>
        /// Used when generating display for call wells
        /// Returns flags telling which kind of values changed
        /// </summary>
        public override CloudHubCallWellSyncResult Sync(ICloudHubService cloudHubService)
        {
            // Starts with no flags and ORs one in for each value that differs; when LineAppearance
            // is null nothing is compared and this empty result is returned.
            var result = (CloudHubCallWellSyncResult)0;

            if (IsReady != Underlying.IsReady)
            {
                IsReady = Underlying.IsReady;
                result |= CloudHubCallWellSyncResult.Changed;
            }

            if (Underlying.LineAppearance is not null)
            {
                if (BackgroundColor != CloudHubSettings.Color.Green)
                {
                    BackgroundColor = CloudHubSettings.Color.Green;
                    result |= CloudHubCallWellSyncResult.Changed;
                }
                if (!Equals(Underlying.LineAppearance.State, _lastState))
                {
                    _lastState = Underlying.LineAppearance.State;
                    result |= CloudHubCallWellSyncResult.ChangedNonDisplayValue;
                }
                if (_queueNavigatorRefresh)
                {
                    _queueNavigatorRefresh = false;
                    result |= CloudHubCallWellSyncResult.ChangedNonDisplayValue;
                }

                // show the label for this conference call which is the far end name.
                if (SelectedUser is null)
                {
                    if (!IsShowingReleaseAll)
                    {
                        var label = Underlying.LineAppearance.FarendName;
                        if (Label != label)
                        {
                            Label = label;
                            result |= CloudHubCallWellSyncResult.Changed;
                        }

                        var isPrivate = Underlying.LineAppearance.ShowPrivacyLock;
                        var isRecordingOnDemmand = CloudHubService.ModeFactory.CurrentMode.Mode == CloudHubMode.RecordingOnDemand;
                        // Precedence: the placeholder when recording on demand is enabled for this
                        // button and the hub is in recording-on-demand mode, else the privacy-on
                        // icon for a private call, else the privacy-off icon when privacy is
                        // enabled at all, else the placeholder.
                        var leftIcon = Underlying.CdtManager.RecordingOnDemandService.RecordingOnDemandEnabledForButton(Underlying.LineAppearance)
                            && isRecordingOnDemmand
                            ? CloudHubSettings.Icon.TransparentPlaceholder
                            : isPrivate
                            ? CloudHubSettings.Icon.Citrix_Privacy_on
                            : Underlying.CdtManager.PrivacyService.IsPrivacyEnabled
                            ? CloudHubSettings.Icon.Citrix_Privacy_off
                            : CloudHubSettings.Icon.TransparentPlaceholder;
                        if (IsPrivate != isPrivate || LeftIcon != leftIcon || _isRecordingOnDemandMode != isRecordingOnDemmand)
                        {
                            _isRecordingOnDemandMode = isRecordingOnDemmand;
                            IsPrivate = isPrivate;
                            LeftIcon = leftIcon;
                            result |= CloudHubCallWellSyncResult.Changed;
                        }

                        var isRecording = Underlying.LineAppearance?.RecordingOnDemand ?? false;
                        var isBargeIn = Underlying.LineAppearance.ActivePeersFromMeeting?.Any() ?? false;
                        // Barge-in means ActivePeersFromMeeting has any entry. Trace: barge only
                        // gives "BARGE", recording only gives "REC", both give "BRG | REC", and
                        // neither gives an empty string.
                        var info2 = (isBargeIn && !isRecording ? BARGE : string.Empty) + (isBargeIn && isRecording ? "BRG | " : string.Empty) + (isRecording ? REC : string.Empty);
                        if (Info2 != info2)
                        {
                            Info2 = info2;
                            result |= CloudHubCallWellSyncResult.Changed;
                        }

                        var rightIcon = Underlying.LineAppearance.IsMuted ? CloudHubSettings.Icon.Mute_on : CloudHubSettings.Icon.Mute_off;
                        if (IsMuted != Underlying.LineAppearance.IsMuted || RightIcon != rightIcon)
                        {
                            IsMuted = Underlying.LineAppearance.IsMuted;
                            RightIcon = rightIcon;
                            result |= CloudHubCallWellSyncResult.Changed;
                        }

                        var canTransferHold = false; // do not allow hold/transfer since people joining conference will be lost.
                        if (CanTransferHold != canTransferHold)
                        {
                            CanTransferHold = canTransferHold;
                            result |= CloudHubCallWellSyncResult.ChangedNonDisplayValue;
                        }

                        var info1 = Underlying.LineAppearance.FarendNumber;
                        if (Info1 != info1)
                        {
                            Info1 = info1;
                            result |= CloudHubCallWellSyncResult.Changed;
                        }

                        var extensionNumber = Underlying.LineAppearance.ExtensionViewModel.ExtensionNumber;
                        var instanceString = $"{Underlying.LineAppearance.InstanceId}";
                        var info3 = string.Empty;
                        // Info3 stays empty until the well is ready, so a not-ready well shows no
                        // extension.
                        if (this.IsReady)
                        {
                            info3 = this.GetExtensionInfo(extensionNumber, instanceString);
                        }

                        if (Info3 != info3)
                        {
                            Info3 = info3;
                            result |= CloudHubCallWellSyncResult.Changed;
                        }
                    }
                    else
                    {
                        // Release-all entry: red background, a participant count in Info1, empty
                        // Info2 and Info3, the Song_Report icon on the left and no mute icon on
                        // the right.
                        if (BackgroundColor != CloudHubSettings.Color.Red)
                        {
                            BackgroundColor = CloudHubSettings.Color.Red;
                            result |= CloudHubCallWellSyncResult.Changed;
                        }

                        var label = "End Conference";

                        if (Label != label)
                        {
                            Label = label;
                            result |= CloudHubCallWellSyncResult.Changed;
                        }

                        CanTransferHold = false;

                        // Counts OnUnsupervisedConferenceCallUsersFull rather than the list the
                        // steppers walk; three entries give "Participants (3)".
                        var info1 = $"Participants ({Underlying.LineAppearance.OnUnsupervisedConferenceCallUsersFull.Count()})";
                        if (Info1 != info1)
                        {
                            Info1 = info1;
                            result |= CloudHubCallWellSyncResult.Changed;
                        }

                        var info2 = string.Empty;
                        if (Info2 != info2)
                        {
                            Info2 = info2;
                            result |= CloudHubCallWellSyncResult.Changed;
                        }

                        var info3 = string.Empty;
                        if (Info3 != info3)
                        {
                            Info3 = info3;
                            result |= CloudHubCallWellSyncResult.Changed;
                        }

                        // Cleared without raising a flag, since no participant is selected on this
                        // entry.
                        IsFirstParticipant = false;
                        IsLastParticipant = false;

                        var leftIcon = CloudHubSettings.Icon.Song_Report;
                        if (LeftIcon != leftIcon)
                        {
                            LeftIcon = leftIcon;
                            result |= CloudHubCallWellSyncResult.Changed;
                        }

                        var rightIcon = CloudHubSettings.Icon.TransparentPlaceholder;

                        if (RightIcon != rightIcon)
                        {
                            RightIcon = rightIcon;
                            result |= CloudHubCallWellSyncResult.Changed;
                        }
                    }
                }
                else
                {
                    // SetSelectedUser re-resolves the selection against the current participant
                    // list: a departed user falls back to the first participant, or to null when
                    // the list is empty. A change of identity or of that user's mute state is
                    // reported as Changed.
                    var oldSelectedUser = SelectedUser;
                    this.SetSelectedUser(SelectedUser);
                    if (!oldSelectedUser.Equals(SelectedUser) || oldSelectedUser.IsUserMuted != SelectedUser?.IsUserMuted)
                    {
                        result |= CloudHubCallWellSyncResult.Changed;
                    }

                    if (BackgroundColor != CloudHubSettings.Color.Green)
                    {
                        BackgroundColor = CloudHubSettings.Color.Green;
                        result |= CloudHubCallWellSyncResult.Changed;
                    }

                    // If the participant list is empty, SetSelectedUser leaves SelectedUser null
                    // and the label is empty.
                    var label = SelectedUser?.DisplayName ?? string.Empty;

                    if (Label != label)
                    {
                        Label = label;
                        result |= CloudHubCallWellSyncResult.Changed;
                    }

                    CanTransferHold = false;

                    // Caller ID is shown only for far-end participants flagged to display it; any
                    // other participant kind gets an empty Info1.
                    var info1 = SelectedUser is UnsupervisedOnCallFarendUser fe && fe.DisplayCidNumber ? fe.CallerId : string.Empty;
                    if (Info1 != info1)
                    {
                        Info1 = info1;
                        result |= CloudHubCallWellSyncResult.Changed;
                    }

                    var info2 = string.Empty;
                    if (Info2 != info2)
                    {
                        Info2 = info2;
                        result |= CloudHubCallWellSyncResult.Changed;
                    }

                    var info3 = string.Empty;
                    if (Info3 != info3)
                    {
                        Info3 = info3;
                        result |= CloudHubCallWellSyncResult.Changed;
                    }

                    // Both flags compare the selection with the list ends by Equals, so a lone
                    // participant is both first and last.
                    var isFirstParticipant = GetIsFirstParticipant();
                    var isLastParticipant = GetIsLastParticipant();
                    if (IsFirstParticipant != isFirstParticipant)
                    {
                        IsFirstParticipant = isFirstParticipant;
                        result |= CloudHubCallWellSyncResult.ChangedNonDisplayValue;
                    }

                    if (IsLastParticipant != isLastParticipant)
                    {
                        IsLastParticipant = isLastParticipant;
                        result |= CloudHubCallWellSyncResult.ChangedNonDisplayValue;
                    }

                    var leftIcon = CloudHubSettings.Icon.Song_Report;
                    if (LeftIcon != leftIcon)
                    {
                        LeftIcon = leftIcon;
                        result |= CloudHubCallWellSyncResult.Changed;
                    }

                    // The mute icon follows the selected participant rather than the whole line; a
                    // null selection shows Mute_off.
                    var rightIcon = (SelectedUser?.IsUserMuted ?? false) ? CloudHubSettings.Icon.Mute_on : CloudHubSettings.Icon.Mute_off;
                    if (RightIcon != rightIcon)
                    {
                        RightIcon = rightIcon;
                        result |= CloudHubCallWellSyncResult.Changed;
                    }
                }

                // check configured hold
                {
                    // Conference hold needs the appearance's CanConferenceHold and no exclusive
                    // CDT hold in storage; the result decides whether GenerateNavigators offers
                    // the add navigator.
                    var canHold = Underlying.LineAppearance.CanConferenceHold && !cloudHubService.Storage.IsCdtExclusiveHold;
                    if (CanConfHold != canHold)
                    {
                        CanConfHold = canHold;
                        result |= CloudHubCallWellSyncResult.ChangedNonDisplayValue;
                    }
                }

                // Device toggling is allowed only in the all-busy or idle state;
                // GenerateNavigators shows the device navigator only then.
                var canToggle = Underlying.LineAppearance.State.IsAllBusy || Underlying.LineAppearance.State.IsIdle;
                if (CanToggle != canToggle)
                {
                    CanToggle = canToggle;
                    result |= CloudHubCallWellSyncResult.ChangedNonDisplayValue;
                }

            }

            return result;
        }
        /// <summary>
        /// Returns "multi" when any related unsupervised appearance has an extension number other
        /// than this one's, and a null related list counts as none. Otherwise it joins extension
        /// and instance with an x, so "4100" and "2" give "4100x2".
        /// </summary>
        protected string GetExtensionInfo(string extension, string instanceString)
        {
            // we show instance number for split extension appearance is more than one is set up.
            if (this.Underlying.UnsupervisedRelated?.Any(l => l.ExtensionViewModel.ExtensionNumber != this.Underlying.LineAppearance.ExtensionViewModel.ExtensionNumber) ?? false)
            {
                return "multi";
            }

            return extension + "x" + instanceString;
        }

        /// <summary>
        /// Acts only on press, in priority order: split mode resets to the whole-call view and
        /// repaints at once; else recording on demand for this button toggles recording when the
        /// hub is in that mode or privacy is off; else, with privacy and push-to-talk both on, it
        /// toggles privacy. Otherwise the press does nothing.
        /// </summary>
        public override void CloudHubLeftCallWellPress(ICloudHubService cloudHubService, bool isPressed)
        {
            if (isPressed)
            {
                var isPrivacyOn = this.Underlying.CdtManager.PrivacyService.IsPrivacyEnabled;
                var isRecordingOnDemand = this.Underlying.CdtManager.RecordingOnDemandService.RecordingOnDemandEnabledForButton(this.Underlying.LineAppearance);
                var isPushToTalk = this.Underlying.LineAppearance.PushToTalk;
                var isRecordingOnDemandMode = cloudHubService.ModeFactory.CurrentMode.Mode == CloudHubMode.RecordingOnDemand;
                var recordingOnDemandAware = this.Underlying.LineAppearance;
                if (SplitMode)
                {
                    Reset();

                    // ChangedNonDisplayValue is ORed in so the repaint treats the navigators as
                    // changed, whatever Sync itself returns.
                    var result = Sync(cloudHubService) | CloudHubCallWellSyncResult.ChangedNonDisplayValue;
                    cloudHubService.ModeFactory.CurrentMode.RepaintCurrentCallWell(cloudHubService, this, result);
                }
                else if (isRecordingOnDemand && (isRecordingOnDemandMode || !isPrivacyOn) && recordingOnDemandAware != null)
                {
                    // The recording toggle and the return to Normal mode run later on the
                    // dispatcher, in that order, using values captured when the button was
                    // pressed.
                    cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        recordingOnDemandAware.ToggleRecording(ToggleRecordingFrom.Button, true);
                        if (isRecordingOnDemandMode)
                        {
                            cloudHubService.ModeFactory.SwitchMode(CloudHubMode.Normal);
                        }
                    }));
                }
                else if (isPrivacyOn && isPushToTalk)
                {
                    cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() => this.Underlying.LineAppearance.TogglePrivacy()));
                }                
            }
        }

        /// <summary>
        /// Acts only on press and never on the release-all entry: in split mode it mutes the
        /// selected participant, doing nothing when there is none, otherwise it toggles mute on the
        /// whole line appearance.
        /// </summary>
        public override void CloudHubRightCallWellPress(ICloudHubService cloudHubService, bool isPressed)
        {
            if (!isPressed)
            {
                return;
            }

            if (!IsShowingReleaseAll)
            {
                if (SplitMode)
                {
                    SelectedUser?.Mute(InvokeSource.Application);
                }
                else
                {
                    this.Underlying.CdtManager.ToggleMute(this.Underlying.LineAppearance);
                }
            }
        }

        /// <summary>
        /// Returns without invoking when storage's SelectedCallWell already equals the target;
        /// otherwise asks the line appearance to toggle to that device.
        /// </summary>
        public void ToggleDevice(ICloudHubService cloudHubService, MineTra.Contracts.AudioDeviceTarget target)
        {
            if (cloudHubService.Storage.SelectedCallWell == target)
            {
                return;
            }

            this.Underlying.LineAppearance.Invoke(CloudDialToneInvokeMode.Toggle, target, HardwareType.None);
        }

        /// <summary>
        /// Holds only when the appearance exists, its state is all-busy and CanHold is true; a null
        /// appearance makes the condition false.
        /// </summary>
        public void HoldButtonPress(ICloudHubService cloudHubService)
        {
            if ((this.Underlying.LineAppearance?.State.IsAllBusy ?? false) && this.Underlying.LineAppearance.CanHold)
            {
                this.Underlying.CdtManager.HoldCall(this.Underlying.LineAppearance, InvokeSource.Application);
            }
        }
        /// <summary>
        /// Keeps the equal user from the current participant list, else falls back to the first
        /// participant; a null or departed user gives the first one, and an empty list gives null.
        /// </summary>
        public void SetSelectedUser(UnsupervisedOnCallUserBase user)
        {
            var match = this.Underlying.LineAppearance.OnUnsupervisedConferenceCallUsers.FirstOrDefault(u => u.Equals(user));
            SelectedUser = match ?? this.Underlying.LineAppearance.OnUnsupervisedConferenceCallUsers.FirstOrDefault();
        }

        public void ResetSelectedUser()
        {
            SelectedUser = null;
        }
        protected override int VolumeStep => 3;

        /// <summary>
        /// Releases only when the appearance exists and its click handler mode is standard.
        /// </summary>
        public override void ReleaseButtonPress(ICloudHubService cloudHubService)
        {
            if (this.Underlying.LineAppearance?.ClickHandlerMode.IsStandard ?? false)
            {
                this.Underlying.LineAppearance.Invoke(CloudDialToneInvokeMode.Release, null, HardwareType.None);
            }
        }

        /// <summary>
        /// Matches by reference: only the very line appearance object this well wraps, never an
        /// equal copy.
        /// </summary>
        public override bool IsMatched(IDialPadItem item)
        {
            return item is ICdtDialPadItem dpi && ReferenceEquals(Underlying.LineAppearance, dpi);
        }

        protected override int GetVolume(ICloudHubService cloudHubService)
        {
            // When Underlying or its LineAppearance is null the volume reads as 0.
            return Underlying?.LineAppearance?.GetVolume() ?? 0;
        }

        /// <summary>
        /// The increasing flag is not used; the value goes straight to the line appearance, and
        /// nothing happens without one.
        /// </summary>
        protected override void SetVolume(ICloudHubService cloudHubService, int volume, bool increasing)
        {
            if (Underlying.LineAppearance != null)
            {
                Underlying.LineAppearance.SetVolume(volume);
            }
        }

        protected override int MaxVolume => 30;

        /// <summary>
        /// Carries the split view over from the previous well only when it is this same well type
        /// and in split mode; otherwise nothing changes. The release-all entry carries over as is.
        /// A selected participant carries over only when both wells share the same underlying
        /// connection object, and SetSelectedUser re-resolves it. The result is false in every
        /// case.
        /// </summary>
        public bool SyncSelectedItem(ICloudHubService cloudHubService, ICdtSplittableConferenceCloudHubCallWell previousItem)
        {
            if (previousItem is CloudDialToneCloudHubUnsupervisedConferenceCallWell cloudDialToneCloudHubUnsupervisedConferenceCallWell &&
                previousItem.SplitMode)
            {
                SplitMode = true;
                if (cloudDialToneCloudHubUnsupervisedConferenceCallWell.IsShowingReleaseAll)
                {
                    ResetSelectedUser();
                    IsShowingReleaseAll = true;
                }
                else if (ReferenceEquals(cloudDialToneCloudHubUnsupervisedConferenceCallWell.Underlying.Connection.Underlying, Underlying.Connection.Underlying))
                {
                    var previousSelectedUser = cloudDialToneCloudHubUnsupervisedConferenceCallWell.SelectedUser;
                    IsShowingReleaseAll = false;
                    this.SetSelectedUser(previousSelectedUser);
                }
            }

            return false;
        }

        /// <summary>
        /// Returns to the whole-call view with no selection and queues a navigator refresh for the
        /// next Sync.
        /// </summary>
        public void Reset()
        {
            _queueNavigatorRefresh = true;
            SplitMode = false;
            IsShowingReleaseAll = false;
            ResetSelectedUser();
        }

        public bool SplitMode { get; set; }

        /// <summary>
        /// Split mode is offered for every well of this type.
        /// </summary>
        public bool AllowSplitMode => true;

        public bool IsFirstParticipant { get; set; }
        public bool IsLastParticipant { get; set; }

        protected bool GetIsFirstParticipant()
        {
            return SelectedUser != null && Equals(SelectedUser, this.Underlying.LineAppearance.OnUnsupervisedConferenceCallUsers.FirstOrDefault());
        }

        protected bool GetIsLastParticipant()
        {
            return SelectedUser != null && Equals(SelectedUser, this.Underlying.LineAppearance.OnUnsupervisedConferenceCallUsers.LastOrDefault());
        }

        /// <summary>
        /// Steps backward: from the first participant (index 0), or from a selection not in the
        /// list (index -1), it lands on release-all, and from release-all it lands on the last
        /// participant, so the view cycles. A navigator refresh is queued only on the transitions
        /// that touch release-all.
        /// </summary>
        public void GoPreviousChild()
        {
            if (IsShowingReleaseAll)
            {
                _queueNavigatorRefresh = true;
                IsShowingReleaseAll = false;
                SelectedUser = this.Underlying.LineAppearance.OnUnsupervisedConferenceCallUsers.LastOrDefault();
            }
            else
            {
                var index = this.Underlying.LineAppearance.OnUnsupervisedConferenceCallUsers.ToList().IndexOf(SelectedUser);
                if (index > 0)
                {
                    SelectedUser = this.Underlying.LineAppearance.OnUnsupervisedConferenceCallUsers.ElementAt(index - 1);
                }
                else
                {
                    _queueNavigatorRefresh = true;
                    ResetSelectedUser();
                    IsShowingReleaseAll = true;
                }
            }
        }

        /// <summary>
        /// Mirror of GoPreviousChild. With three participants, index 0 goes to 1 and then to 2;
        /// index 2 is not below 3 - 1, so it lands on release-all, and the next step returns to the
        /// first participant. A selection not in the list gives index -1 and moves to the first
        /// participant, but an empty list makes -1 not below -1, so it lands on release-all.
        /// </summary>
        public void GoNextChild()
        {
            if (IsShowingReleaseAll)
            {
                _queueNavigatorRefresh = true;
                IsShowingReleaseAll = false;
                SelectedUser = this.Underlying.LineAppearance.OnUnsupervisedConferenceCallUsers.FirstOrDefault();
            }
            else
            {
                var index = this.Underlying.LineAppearance.OnUnsupervisedConferenceCallUsers.ToList().IndexOf(SelectedUser);
                if (index < this.Underlying.LineAppearance.OnUnsupervisedConferenceCallUsers.Count() - 1)
                {
                    SelectedUser = this.Underlying.LineAppearance.OnUnsupervisedConferenceCallUsers.ElementAt(index + 1);
                }
                else
                {
                    _queueNavigatorRefresh = true;
                    ResetSelectedUser();
                    IsShowingReleaseAll = true;
                }
            }
        }
        /// <summary>
        /// Outside split mode: the device navigator on the left only when CanToggle, the callers
        /// navigator, and the add navigator only when CanConfHold, with blank navigators otherwise.
        /// In split mode both views get previous and next navigators, plus end-conference on
        /// release-all or drop on a participant.
        /// </summary>
        public override ICloudHubPageNavigators GenerateNavigators()
        {
            if (!SplitMode)
            {
                var leftNavigator = CanToggle ? CloudHubDeviceNavigator.Instance : CloudHubBlankNavigator.Instance;
                var rightNavigator = CanConfHold ? CloudHubCloudDialToneConferenceAddNavigator.Instance : CloudHubBlankNavigator.Instance;
                return new CloudHubPageNavigators(
                        leftNavigator,
                        CloudHubCloudDialToneCallersNavigator.Instance,
                        rightNavigator);
            }

            ICloudHubPageNavigator right;
            if (IsShowingReleaseAll)
            {
                var left = CloudHubCloudDialTonePreviousNavigator.Instance;
                right = CloudHubCloudDialToneNextNavigator.Instance;
                var mid = CloudHubCloudDialToneEndUnsupervisedConferenceNavigator.Instance;
                return new CloudHubPageNavigators(left, right, mid);
            }

            var navLeft = CloudHubCloudDialTonePreviousNavigator.Instance;
            right = CloudHubCloudDialToneNextNavigator.Instance;
            var navMid = CloudHubCloudDialToneDropNavigator.Instance;
            return new CloudHubPageNavigators(navLeft, right, navMid);
        }
        /// <summary>
        /// Resolves the selection first (the current user if still present, else the first
        /// participant), leaves release-all, logs a KPI event, then turns split mode on and queues
        /// a navigator refresh.
        /// </summary>
        public void EnterSplitMode()
        {
            _queueNavigatorRefresh = true;
            this.SetSelectedUser(SelectedUser);
            IsShowingReleaseAll = false;
            _logService.Kpi("Conference leg list viewed on cloud hub");
            SplitMode = true;
        }

        /// <summary>
        /// Used when exiting split mode to drop the selected user
        /// </summary>
        public void Drop()
        {
            // After the selected participant is dropped, Reset returns the well to the whole-call
            // view with no selection.
            SelectedUser.Drop(InvokeSource.Application);
            Reset();
        }
    }
}
