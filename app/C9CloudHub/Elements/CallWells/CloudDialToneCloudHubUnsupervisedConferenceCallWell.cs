/*
 * Mirrors one unsupervised conference line onto a hub call-well display and turns the hub's
 * buttons and navigators into actions on that line. Sync compares the line's current state with
 * the cached label, info lines, icons, colours and flags, updates them, and returns which
 * refreshes the caller must do. The well has three display states: the whole call, split mode with
 * one participant selected, and split mode on the "End Conference" entry (IsShowingReleaseAll).
 * GoPreviousChild and GoNextChild move through the participants with that entry placed before the
 * first and after the last. CanToggle and CanConfHold are only recomputed by Sync, so
 * GenerateNavigators and the press handlers act on whatever the last Sync saw.
 */
using C9CallTypes.CloudDialTone.CallWell;
using C9CallTypes.CloudDialTone.Contracts.CallWellDialPad;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9CallTypes.CloudDialTone.Services;

using C9CloudHub.Contracts.Elements;
using C9CloudHub.Contracts.Elements.CallWells;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Modes;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;

using MineTra.Contracts;

using C9Logging.Contracts;

using System.Linq;

using C9CloudHub.Contracts;
using static C9CloudHub.Contracts.CloudHubSettings;
using C9CloudHub.Elements.Navigators;
using C9CloudHub.Navigators;

using DrameNix.Common.Components.Audio;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;

using C9StateMachine;

namespace C9CloudHub.Elements.CallWells
{
    /// <summary>
    /// Call well for an unsupervised conference. It reads everything through
    /// Underlying.LineAppearance, and most members assume it is non-null.
    /// </summary>
    public class CloudDialToneCloudHubUnsupervisedConferenceCallWell : CloudHubCallDurationAwareCallWellBase<CloudDialToneUnsupervisedConferenceCallWellItem>, ICloudHubPrivacyAware, ICloudHubHoldable, ICloudHubMuteable, ICloudHubCallWellToggle, ICdtSplittableConferenceCloudHubCallWell, ICloudHubCallWellCacheItem, ICloudHubUpdateCdtExclusiveHold
    {
        /// <summary>
        /// Line state seen by the previous Sync. It is kept only to detect a change and request a
        /// UI refresh.
        /// </summary>
        private CdtState _lastState = null;
        /// <summary>
        /// Set by Sync from the line's conference-hold ability and the storage's exclusive-hold
        /// flag. GenerateNavigators reads it to choose the right-hand navigator.
        /// </summary>
        protected bool CanConfHold = false;
        /// <summary>
        /// Recomputed by Sync on each display branch. A change in the whole-call branch requests
        /// only a UI refresh.
        /// </summary>
        protected bool CanTransferHold = false;
        /// <summary>
        /// True while the line is all-busy or idle. GenerateNavigators uses it to offer the device
        /// navigator on the left.
        /// </summary>
        protected bool CanToggle = false;

        /// <summary>
        /// Tags shown in Info2 when the line is recording and/or has active meeting peers.
        /// </summary>
        private const string REC = "REC";
        private const string BRG = "BRG";
        private const string BARGE = "BARGE";
        /// <summary>
        /// Mode seen by the previous Sync. A switch into or out of recording-on-demand mode then
        /// forces a refresh even when the left icon and privacy flag stay the same.
        /// </summary>
        private bool _isRecordingOnDemandMode = false;
        /// <summary>
        /// Set by Reset, EnterSplitMode and navigation into or out of the release-all entry. The
        /// next Sync that sees a line clears it and adds a UI refresh.
        /// </summary>
        private bool _queueNavigatorRefresh = false;

        public CloudDialToneCloudHubUnsupervisedConferenceCallWell(ILogService logService, CloudDialToneUnsupervisedConferenceCallWellItem callWellItem, ICloudHubService cloudHubService, ITaskFactory taskFactory) : base(logService, callWellItem, cloudHubService, taskFactory)
        {
        }

        public bool IsPrivate { get; private set; }
        public bool IsMuted { get; private set; }
        public IUnsupervisedOnCallUser SelectedUser { get; set; }
        public bool IsShowingReleaseAll { get; private set; }

        /// <summary>
        /// Each display field is recomputed, compared with its cached value and written back only
        /// if it differs. Each change ORs RefreshUi, and usually RefreshNavigators, into the
        /// result. With no line appearance, only an IsReady change can be reported.
        /// </summary>
        public override CloudHubCallWellSyncResult Sync(ICloudHubService cloudHubService)
        {
            CloudHubCallWellSyncResult syncResult = default;

            // Readiness also gates the extension text in Info3, so a change here can be followed
            // by an Info3 change in the same pass.
            if (IsReady != Underlying.IsReady)
            {
                IsReady = Underlying.IsReady;
                syncResult |= (CloudHubCallWellSyncResult.RefreshUi | CloudHubCallWellSyncResult.RefreshNavigators);
            }

            if (Underlying.LineAppearance != null)
            {
                // Purple is the normal colour in both the whole-call and participant views.
                if (BackgroundColor != Color.PURPLE)
                {
                    BackgroundColor = Color.PURPLE;
                    syncResult |= (CloudHubCallWellSyncResult.RefreshUi | CloudHubCallWellSyncResult.RefreshNavigators);
                }

                // The static Equals tolerates the null initial _lastState, so the first Sync with
                // a line always reports a change.
                if (!Equals(Underlying.LineAppearance.State, _lastState))
                {
                    _lastState = Underlying.LineAppearance.State;
                    syncResult |= CloudHubCallWellSyncResult.RefreshUi;
                }

                // Consumes the flag set by navigation and Reset, so the next repaint reflects the
                // new view even if no field changed.
                if (_queueNavigatorRefresh)
                {
                    _queueNavigatorRefresh = false;
                    syncResult |= CloudHubCallWellSyncResult.RefreshUi;
                }

                // No selected user means either the whole-call view or the release-all entry. A
                // selected user means the participant view.
                if (SelectedUser == null)
                {
                    if (!IsShowingReleaseAll)
                    {
                        string friendlyName = Underlying.LineAppearance.FarendName;
                        if (Label != friendlyName)
                        {
                            Label = friendlyName;
                            syncResult |= (CloudHubCallWellSyncResult.RefreshUi | CloudHubCallWellSyncResult.RefreshNavigators);
                        }

                        bool isPrivacyEnabled = Underlying.LineAppearance.ShowPrivacyLock;
                        bool isRecordingOnDemandMode = (CloudHubService.ModeFactory.CurrentMode.Mode == CloudHubMode.RecordingOnDemand);
                        // Recording-on-demand wins only while the hub is in that mode and shows no
                        // icon. Otherwise a privacy lock on this line shows Privacy, privacy armed
                        // globally shows NextPrivacy, and anything else shows None.
                        Icon leftIcon = (Underlying.CdtManager.RecordingOnDemandService.RecordingOnDemandEnabledForButton((IRecordingOnDemandAware)Underlying.LineAppearance) && isRecordingOnDemandMode) ? Icon.None : isPrivacyEnabled ? Icon.Privacy : Underlying.CdtManager.PrivacyService.IsPrivacyEnabled ? Icon.NextPrivacy :Icon.None;
                        // All three values are cached together and written in one step, so a
                        // change in any of them refreshes both UI and navigators.
                        if (IsPrivate != isPrivacyEnabled 
                            || LeftIcon != leftIcon 
                            || _isRecordingOnDemandMode != isRecordingOnDemandMode)
                        {
                            _isRecordingOnDemandMode = isRecordingOnDemandMode;
                            IsPrivate = isPrivacyEnabled;
                            LeftIcon = leftIcon;
                            syncResult |= (CloudHubCallWellSyncResult.RefreshUi | CloudHubCallWellSyncResult.RefreshNavigators);
                        }

                        // Only the recording and barging flags drive Info2. Barging means the line
                        // has at least one active peer from a meeting.
                        bool isRecording = Underlying.LineAppearance?.RecordingOnDemand == true;
                        bool isBarging = Underlying.LineAppearance.ActivePeersFromMeeting?.Any() == true;
                        // Example: barging only gives "BARGE", recording only gives "REC", both
                        // give "BRG | REC", and neither gives an empty string.
                        string info2 = (isBarging && !isRecording ? BARGE : string.Empty) + (isBarging && isRecording ? "BRG | " : string.Empty) +(isRecording ? REC : string.Empty);
                        if (Info2 != info2)
                        {
                            Info2 = info2;
                            syncResult |= (CloudHubCallWellSyncResult.RefreshUi | CloudHubCallWellSyncResult.RefreshNavigators);
                        }

                        // The mute flag and the right icon are both compared, so either one
                        // drifting from the line's state triggers a refresh.
                        Icon rightIcon = Underlying.LineAppearance.IsMuted ? Icon.Muted : Icon.UnMuted;
                        if (IsMuted != Underlying.LineAppearance.IsMuted || RightIcon != rightIcon)
                        {
                            IsMuted = Underlying.LineAppearance.IsMuted;
                            RightIcon = rightIcon;
                            syncResult |= (CloudHubCallWellSyncResult.RefreshUi | CloudHubCallWellSyncResult.RefreshNavigators);
                        }

                        bool transferAllowed = false;
                        if (CanTransferHold != transferAllowed)
                        {
                            CanTransferHold = transferAllowed;
                            syncResult |= CloudHubCallWellSyncResult.RefreshUi;
                        }

                        // Info1 carries the far-end number in the whole-call view.
                        string info1 = Underlying.LineAppearance.FarendNumber;
                        if (Info1 != info1)
                        {
                            Info1 = info1;
                            syncResult |= (CloudHubCallWellSyncResult.RefreshUi | CloudHubCallWellSyncResult.RefreshNavigators);
                        }

                        // The extension and instance are read even when the well is not ready, but
                        // they are shown only once it is.
                        string extension = Underlying.LineAppearance.ExtensionViewModel.ExtensionNumber;
                        string instanceString = $"{Underlying.LineAppearance.InstanceId}";
                        string info3 = string.Empty;

                        // Until the well is ready, Info3 stays empty.
                        if (IsReady)
                        {
                            info3 = GetExtensionInfo(extension, instanceString);

                        }

                        if (Info3 != info3)
                        {
                            Info3 = info3;
                            syncResult |= (CloudHubCallWellSyncResult.RefreshUi | CloudHubCallWellSyncResult.RefreshNavigators);
                        }
                    }
                    else
                    {
                        // The release-all entry is drawn in orange, with participant count and no
                        // right icon, so it stands apart from participant entries.
                        if (BackgroundColor != Color.ORANGE)
                        {
                            BackgroundColor = Color.ORANGE;
                            syncResult |= (CloudHubCallWellSyncResult.RefreshUi | CloudHubCallWellSyncResult.RefreshNavigators);
                        }

                        string friendlyName = $"End Conference";
                        if (Label != friendlyName)
                        {
                            Label = friendlyName;
                            syncResult |= (CloudHubCallWellSyncResult.RefreshUi | CloudHubCallWellSyncResult.RefreshNavigators);
                        }

                        bool transferAllowed = false;
                        CanTransferHold = transferAllowed;

                        // The count comes from OnUnsupervisedConferenceCallUsersFull, while
                        // selection and navigation use OnUnsupervisedConferenceCallUsers. For
                        // example, three entries give "Participants (3)".
                        string info1 = $"Participants ({Underlying.LineAppearance.OnUnsupervisedConferenceCallUsersFull.Count()})";
                        if (Info1 != info1)
                        {
                            Info1 = info1;
                            syncResult |= (CloudHubCallWellSyncResult.RefreshUi | CloudHubCallWellSyncResult.RefreshNavigators);
                        }

                        string info2 = string.Empty;
                        if (Info2 != info2)
                        {
                            Info2 = info2;
                            syncResult |= (CloudHubCallWellSyncResult.RefreshUi | CloudHubCallWellSyncResult.RefreshNavigators);
                        }

                        string info3 = string.Empty;
                        if (Info3 != info3)
                        {
                            Info3 = info3;
                            syncResult |= (CloudHubCallWellSyncResult.RefreshUi | CloudHubCallWellSyncResult.RefreshNavigators);
                        }

                        // The release-all entry is neither first nor last participant, so both
                        // position hints are cleared.
                        IsFirstParticipant = false;
                        IsLastParticipant = false;

                        Icon leftIcon = Icon.Details;
                        if (LeftIcon != leftIcon)
                        {
                            LeftIcon = leftIcon;
                            syncResult |= (CloudHubCallWellSyncResult.RefreshUi | CloudHubCallWellSyncResult.RefreshNavigators);
                        }

                        Icon rightIcon = Icon.None;
                        if (RightIcon != rightIcon)
                        {
                            RightIcon = rightIcon;
                            syncResult |= (CloudHubCallWellSyncResult.RefreshUi | CloudHubCallWellSyncResult.RefreshNavigators);
                        }
                    }
                }
                else
                {
                    // The previous selection is kept so a change of user, or of that user's mute
                    // flag, can be detected after re-resolving.
                    IUnsupervisedOnCallUser prevSelectedUser = SelectedUser;
                    // Re-resolves the selection against the current participant list. A user who
                    // has left falls back to the first participant.
                    SetSelectedUser(SelectedUser);
                    // prevSelectedUser cannot be null here because this branch is taken only when
                    // SelectedUser is non-null. If the participant list is empty, SetSelectedUser
                    // makes SelectedUser null, and the label below is then empty.
                    if (!prevSelectedUser.Equals(SelectedUser) || (prevSelectedUser.IsUserMuted != SelectedUser?.IsUserMuted))
                    {
                        syncResult |= (CloudHubCallWellSyncResult.RefreshUi | CloudHubCallWellSyncResult.RefreshNavigators);
                    }

                    if (BackgroundColor != Color.PURPLE)
                    {
                        BackgroundColor = Color.PURPLE;
                        syncResult |= (CloudHubCallWellSyncResult.RefreshUi | CloudHubCallWellSyncResult.RefreshNavigators);
                    }

                    string friendlyName = SelectedUser?.DisplayName ?? string.Empty;
                    if (Label != friendlyName)
                    {
                        Label = friendlyName;
                        syncResult |= (CloudHubCallWellSyncResult.RefreshUi | CloudHubCallWellSyncResult.RefreshNavigators);
                    }

                    bool transferAllowed = false;
                    CanTransferHold = transferAllowed;

                    // The caller ID is shown only for far-end users whose DisplayCidNumber flag is
                    // set. Any other kind of user gets an empty Info1.
                    string info1 = SelectedUser is UnsupervisedOnCallFarendUser farUser && farUser.DisplayCidNumber ? farUser.CallerId : string.Empty;
                    if (Info1 != info1)
                    {
                        Info1 = info1;
                        syncResult |= (CloudHubCallWellSyncResult.RefreshUi | CloudHubCallWellSyncResult.RefreshNavigators);
                    }

                    string info2 = string.Empty;
                    if (Info2 != info2)
                    {
                        Info2 = info2;
                        syncResult |= (CloudHubCallWellSyncResult.RefreshUi | CloudHubCallWellSyncResult.RefreshNavigators);
                    }

                    string info3 = string.Empty;
                    if (Info3 != info3)
                    {
                        Info3 = info3;
                        syncResult |= (CloudHubCallWellSyncResult.RefreshUi | CloudHubCallWellSyncResult.RefreshNavigators);
                    }

                    // Both hints are computed after SetSelectedUser, so they describe the
                    // re-resolved user. Their changes request only a UI refresh.
                    bool isFirstParticipant = GetIsFirstParticipant(), isLastParticipant = GetIsLastParticipant();
                    if (IsFirstParticipant != isFirstParticipant)
                    {
                        IsFirstParticipant = isFirstParticipant;
                        syncResult |= CloudHubCallWellSyncResult.RefreshUi;
                    }

                    if (IsLastParticipant != isLastParticipant)
                    {
                        IsLastParticipant = isLastParticipant;
                        syncResult |= CloudHubCallWellSyncResult.RefreshUi;
                    }

                    Icon leftIcon = Icon.Details;
                    if (LeftIcon != leftIcon)
                    {
                        LeftIcon = leftIcon;
                        syncResult |= (CloudHubCallWellSyncResult.RefreshUi | CloudHubCallWellSyncResult.RefreshNavigators);
                    }

                    // With no selected user, the unmuted icon is shown.
                    Icon rightIcon = (SelectedUser?.IsUserMuted ?? false) ? Icon.Muted : Icon.UnMuted;
                    if (RightIcon != rightIcon)
                    {
                        RightIcon = rightIcon;
                        syncResult |= (CloudHubCallWellSyncResult.RefreshUi | CloudHubCallWellSyncResult.RefreshNavigators);
                    }
                }

                // Conference hold is offered only when the line allows it and the hub storage is
                // not in exclusive hold.
                bool canConfHold = Underlying.LineAppearance.CanConferenceHold && !cloudHubService.Storage.IsCdtExclusiveHold;
                if (CanConfHold != canConfHold)
                {
                    CanConfHold = canConfHold;
                    syncResult |= CloudHubCallWellSyncResult.RefreshUi;
                }

                // These two states allow device toggling. Any other state blanks the left
                // navigator.
                bool canToggle = Underlying.LineAppearance.State.IsAllBusy || Underlying.LineAppearance.State.IsIdle;
                if (CanToggle != canToggle)
                {
                    CanToggle = canToggle;
                    syncResult |= CloudHubCallWellSyncResult.RefreshUi;
                }
            }

            return syncResult;
        }

        /// <summary>
        /// Returns "multi" when any related unsupervised line has an extension number different
        /// from this line's. Otherwise it returns extension and instance joined by "x", for example
        /// "201x3". A null related list counts as not multi.
        /// </summary>
        protected string GetExtensionInfo(string extension, string instanceString)
        {
            bool isMultiDriveTrigger = (Underlying.UnsupervisedRelated?.Any(l => l.ExtensionViewModel.ExtensionNumber != Underlying.LineAppearance.ExtensionViewModel.ExtensionNumber) == true);

            if (isMultiDriveTrigger)
            {
                return "multi";
            }
            else
            {
                return $"{extension}x{instanceString}";
            }
        }

        /// <summary>
        /// Acts on press only, in priority order: leave split mode, toggle recording, then toggle
        /// privacy. Line actions are queued on the dispatcher rather than run inline.
        /// </summary>
        public override void CloudHubLeftCallWellPress(ICloudHubService cloudHubService, bool isPressed)
        {
            if (isPressed)
            {
                bool isPrivacyEnabled = Underlying.CdtManager.PrivacyService.IsPrivacyEnabled;
                bool isRecordingOnDemand = Underlying.CdtManager.RecordingOnDemandService.RecordingOnDemandEnabledForButton(Underlying.LineAppearance);
                bool isPushToTalk = Underlying.LineAppearance.PushToTalk;
                bool isRecordingOnDemandMode = (cloudHubService.ModeFactory.CurrentMode.Mode == CloudHubMode.RecordingOnDemand);

                if (SplitMode)
                {
                    Reset();
                    // RefreshUi is forced in so the repaint happens even when Sync finds nothing
                    // changed after Reset.
                    CloudHubCallWellSyncResult syncResult = Sync(cloudHubService) | CloudHubCallWellSyncResult.RefreshUi;
                    cloudHubService.ModeFactory.CurrentMode.RepaintCurrentCallWell(cloudHubService, this, syncResult);
                }
                else if (isRecordingOnDemand && (isRecordingOnDemandMode || !isPrivacyEnabled))
                {
                // The line is toggled only if it supports recording on demand. Otherwise the press
                // does nothing.
                var recordingOnDemandAware = Underlying.LineAppearance as IRecordingOnDemandAware;
                    if (recordingOnDemandAware != null)
                    {
                        cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(() =>
                        {
                            recordingOnDemandAware.ToggleRecording(ToggleRecordingFrom.Cloudhub, true);

                            // The mode flag was captured at press time. A press made from
                            // recording-on-demand mode returns the hub to Main after the toggle.
                            if (isRecordingOnDemandMode)
                            {
                                cloudHubService.ModeFactory.SwitchMode(CloudHubMode.Main);
                            }
                        });
                    }
                }
                else if (isPrivacyEnabled && isPushToTalk)
                {
                    // Privacy is toggled only for push-to-talk lines while privacy is armed.
                    cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(() =>
                    {
                        Underlying.LineAppearance.TogglePrivacy();
                    });
                }
            }
        }

        /// <summary>
        /// Acts on press only. It does nothing on the release-all entry, mutes the selected
        /// participant in split mode, and otherwise toggles mute for the whole line through the
        /// manager.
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
                    if (SelectedUser != null)
                    {
                        SelectedUser.Mute(InvokeSource.Hardware);
                    }
                }
                else
                {
                    Underlying.CdtManager.ToggleMute(Underlying.LineAppearance);
                }
            }
        }

        /// <summary>
        /// Does nothing when the storage's selected call well already equals the target. Otherwise
        /// it invokes the line towards that audio device as a hub action.
        /// </summary>
        public void ToggleDevice(ICloudHubService cloudHubService, AudioDeviceTarget target)
        {
            if (cloudHubService.Storage.SelectedCallWell == target)
            {
                return;
            }

            Underlying.LineAppearance.Invoke(CloudDialToneInvokeMode.None, target, hardwareType: HardwareType.CloudHub);
        }

        /// <summary>
        /// Holds only when the line exists, is all-busy and reports CanHold. A null line
        /// short-circuits to false.
        /// </summary>
        public void HoldButtonPress(ICloudHubService cloudHubService)
        {
            if ((Underlying.LineAppearance?.State.IsAllBusy == true) && Underlying.LineAppearance.CanHold)
            {
                Underlying.CdtManager.HoldCall(Underlying.LineAppearance, InvokeSource.Hardware);
            }
        }

        /// <summary>
        /// Looks up an equal user in the current list, so the stored selection is the list's own
        /// instance. If none matches, or user is null, it takes the first participant. An empty
        /// list leaves SelectedUser null.
        /// </summary>
        public void SetSelectedUser(IUnsupervisedOnCallUser user)
        {
            IUnsupervisedOnCallUser foundUser = Underlying.LineAppearance.OnUnsupervisedConferenceCallUsers.FirstOrDefault(u => u.Equals(user));
            SelectedUser = foundUser ?? Underlying.LineAppearance.OnUnsupervisedConferenceCallUsers.FirstOrDefault();
        }

        /// <summary>
        /// Clearing the selection returns Sync to the whole-call or release-all branch, depending
        /// on IsShowingReleaseAll.
        /// </summary>
        public void ResetSelectedUser()
        {
            SelectedUser = null;
        }

        protected override int VolumeStep { get; } = 3;

        /// <summary>
        /// Clears the line only in the standard click-handler mode. A null line or any other mode
        /// ignores the press.
        /// </summary>
        public override void ReleaseButtonPress(ICloudHubService cloudHubService)
        {
            if (Underlying.LineAppearance?.ClickHandlerMode.IsStandard == true)
            {
                Underlying.LineAppearance.Invoke(CloudDialToneInvokeMode.Clear, null, HardwareType.CloudHub);
            }
        }

        /// <summary>
        /// Matches a dial-pad item only when it is a CDT dial-pad item and is this well's line
        /// appearance, compared with ==.
        /// </summary>
        public override bool IsMatched(IDialPadItem item)
        {
            return item is ICdtDialPadItem cdtDialPadItem && Underlying.LineAppearance == cdtDialPadItem;
        }

        /// <summary>
        /// Reports 0 when there is no underlying object or no line.
        /// </summary>
        protected override int GetVolume(ICloudHubService cloudHubService)
        {
            return Underlying?.LineAppearance?.GetVolume() ?? 0;
        }

        protected override void SetVolume(ICloudHubService cloudHubService, int volume, bool increasing)
        {
            // Without a line, the request is dropped.
            if (Underlying.LineAppearance != null)
            {
                Underlying.LineAppearance.SetVolume(volume);
            }
        }

        protected override int MaxVolume { get; } = 30;

        /// <summary>
        /// Carries the split-mode view over from a previous well of this type. If that well was on
        /// the release-all entry, the new one is too. Otherwise, when both wrap the same
        /// connection, the same participant is re-selected against this well's list. It returns
        /// false on every path.
        /// </summary>
        public bool SyncSelectedItem(ICloudHubService cloudHubService, ICdtSplittableConferenceCloudHubCallWell previousItem)
        {
            if (previousItem is CloudDialToneCloudHubUnsupervisedConferenceCallWell prev && previousItem.SplitMode)
            {
                SplitMode = true;
                if (prev.IsShowingReleaseAll)
                {
                    ResetSelectedUser();
                    IsShowingReleaseAll = true;
                }
                else if (prev.Underlying.Connection.Underlying == Underlying.Connection.Underlying)
                {
                    IUnsupervisedOnCallUser toSelectUser = prev.SelectedUser;
                    IsShowingReleaseAll = false;
                    SetSelectedUser(toSelectUser);
                }
            }

            return false;
        }

        /// <summary>
        /// Returns to the whole-call view and queues a refresh so the next Sync repaints it and the
        /// navigators can switch back.
        /// </summary>
        public void Reset()
        {
            _queueNavigatorRefresh = true;
            SplitMode = false;
            IsShowingReleaseAll = false;
            ResetSelectedUser();
        }

        public bool SplitMode { get; set; }
        public bool AllowSplitMode { get; } = true;
        public bool IsFirstParticipant { get; set; }
        public bool IsLastParticipant { get; set; }

        /// <summary>
        /// False when nothing is selected. An empty list gives FirstOrDefault null, which also
        /// yields false.
        /// </summary>
        protected bool GetIsFirstParticipant()
        {
            return SelectedUser != null && Equals(SelectedUser, Underlying.LineAppearance.OnUnsupervisedConferenceCallUsers.FirstOrDefault());
        }

        /// <summary>
        /// Mirrors GetIsFirstParticipant against the last entry of the same list.
        /// </summary>
        protected bool GetIsLastParticipant()
        {
            return SelectedUser != null && Equals(SelectedUser, Underlying.LineAppearance.OnUnsupervisedConferenceCallUsers.LastOrDefault());
        }

        /// <summary>
        /// With participants [A, B, C]: B goes to A, A goes to the release-all entry, and the
        /// release-all entry goes to C. A selection missing from the list has index -1 and also
        /// lands on the release-all entry.
        /// </summary>
        public void GoPreviousChild()
        {
            if (IsShowingReleaseAll)
            {
                // The refresh is queued only when entering or leaving the release-all entry,
                // because that swaps the right navigator between End and Drop.
                _queueNavigatorRefresh = true;
                IsShowingReleaseAll = false;
                SelectedUser = Underlying.LineAppearance.OnUnsupervisedConferenceCallUsers.LastOrDefault();
            }
            else
            {
                int selectedOrdinal = Underlying.LineAppearance.OnUnsupervisedConferenceCallUsers.ToList().IndexOf(SelectedUser);

                if (selectedOrdinal > 0)
                {
                    SelectedUser = Underlying.LineAppearance.OnUnsupervisedConferenceCallUsers.ElementAt(selectedOrdinal - 1);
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
        /// With participants [A, B, C]: A goes to B, C goes to the release-all entry, and the
        /// release-all entry goes to A. A missing selection has index -1 and moves to A. An empty
        /// list gives -1 &lt; -1, which is false, so it stays on the release-all entry.
        /// </summary>
        public void GoNextChild()
        {
            if (IsShowingReleaseAll)
            {
                _queueNavigatorRefresh = true;
                IsShowingReleaseAll = false;
                SelectedUser = Underlying.LineAppearance.OnUnsupervisedConferenceCallUsers.FirstOrDefault();
            }
            else
            {
                int selectedOrdinal = Underlying.LineAppearance.OnUnsupervisedConferenceCallUsers.ToList().IndexOf(SelectedUser);
                if (selectedOrdinal < Underlying.LineAppearance.OnUnsupervisedConferenceCallUsers.Count() - 1)
                {
                    SelectedUser = Underlying.LineAppearance.OnUnsupervisedConferenceCallUsers.ElementAt(selectedOrdinal + 1);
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
        /// Picks the LED in order: idle when the device is not usable, muted when the last Sync saw
        /// the line muted, ring for i-busy, ringing or all-busy connection states, and busy
        /// otherwise.
        /// </summary>
        public override ICloudHubLed ToCloudHubLed(DeviceUsableMode mode, ICloudHubStorage storage)
        {
            var sharedConnectionState = Underlying.LineAppearance.ToCdtConnectionState(Underlying.CdtManager, storage);
            CloudHubLed cloudHubLed = CloudHubSettings.CloudHubLeds[ConnectionStateKey.Busy];
            if (mode != (DeviceUsableMode.Usable))
            {
                cloudHubLed = CloudHubSettings.CloudHubLeds[ConnectionStateKey.Idle];
            }
            else if (IsMuted)
            {
                cloudHubLed = CloudHubSettings.CloudHubLeds[ConnectionStateKey.Muted];
            }
            else if (sharedConnectionState.IsConnectionStateIBusy || sharedConnectionState.IsConnectionStateRing || sharedConnectionState.IsConnectionStateAllBusy)
            {
                cloudHubLed = CloudHubSettings.CloudHubLeds[ConnectionStateKey.Ring];
            }

            return cloudHubLed;
        }

        /// <summary>
        /// Outside split mode, the left and right navigators depend on CanToggle and CanConfHold
        /// from the last Sync. In split mode, previous and next are always shown, with End on the
        /// release-all entry and Drop on a participant.
        /// </summary>
        public override ICloudHubPageNavigators GenerateNavigators()
        {
            if (!SplitMode)
            {
                ICloudHubPageNavigator leftNavigator = CanToggle ? CloudHubDeviceNavigator.Instance : CloudHubBlankNavigator.Instance;
                ICloudHubPageNavigator rightNavigator = CanConfHold ? CloudHubCloudDialToneConferenceAddNavigator.Instance : CloudHubBlankNavigator.Instance;
                return new CloudHubPageNavigators(leftNavigator, CloudHubCloudDialToneCallersNavigator.Instance, rightNavigator);
            }
            else if (IsShowingReleaseAll)
            {
                return new CloudHubPageNavigators(CloudHubCloudDialTonePreviousNavigator.Instance, CloudHubCloudDialToneNextNavigator.Instance, CloudHubCloudDialToneEndUnsupervisedConferenceNavigator.Instance);
            }
            else
            {
                return new CloudHubPageNavigators(CloudHubCloudDialTonePreviousNavigator.Instance, CloudHubCloudDialToneNextNavigator.Instance, CloudHubCloudDialToneDropNavigator.Instance);
            }
        }

        /// <summary>
        /// Keeps the current selection if it is still present, otherwise takes the first
        /// participant. It then logs a KPI event and enables split mode.
        /// </summary>
        public void EnterSplitMode()
        {
            _queueNavigatorRefresh = true;
            SetSelectedUser(SelectedUser);
            IsShowingReleaseAll = false;
            _logService.Kpi("Conference leg list viewed on cloud hub");
            SplitMode = true;
        }

        /// <summary>
        /// Drops the selected participant as a hardware action, then resets to the whole-call view.
        /// </summary>
        public void Drop()
        {
            SelectedUser.Drop(InvokeSource.Hardware);
            Reset();
        }

        /// <summary>
        /// Lets the base class obtain a dial-pad device for this well.
        /// </summary>
        public override bool AllowGetDialPadDevice { get; } = true;
    }
}
