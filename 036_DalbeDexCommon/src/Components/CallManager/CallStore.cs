/*
 * Holds the call list and tracks which calls fill three on-screen slots, one expanded and two
 * collapsed, plus the transfer and conference leg references. SetActiveCall, Swap and
 * RemoveActiveCall move calls among the slots and finish by compacting them so filled slots come
 * before empty ones in the order Expanded, Collapsed1, Collapsed2; an OnHold call pushed out of
 * the expanded slot is dropped from the slots and handed back to the caller. Leg changes are
 * mirrored into the cloud hub storage, and leg 1 changes also resync the callwell. One cancellable
 * timer runs an action after a delay if a transfer is still pending.
 */
using MineTra.Contracts;
using DalbeDex.Common.Components.Services.SipServices;
using DalbeDex.Common.Models;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Pbx.Models;
using DrameNix.Common.Concurrency;
using DrameNix.Contracts;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using C9Logging.Contracts;

namespace DalbeDex.Common.Components.CallManager
{
    public class CallStore : BindableBase, ICallStore
    {
        private readonly ILogService _logService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly ITaskFactory _taskFactory;
        private readonly ICloudHubService _cloudHubService;
        /// <summary>
        /// The three UI slots; the expanded one is filled first, and these fields change only
        /// inside this class.
        /// </summary>
        private CallModel _expandedActiveCall;
        private CallModel _collapsedActiveCall1;
        private CallModel _collapsedActiveCall2;
        private CallModel _transferLeg1;
        private CallModel _transferLeg2;
        /// <summary>
        /// Cleared when transfer leg 1 becomes null or transfer leg 2 is set to a non-null call.
        /// </summary>
        private CallModel _ciscoTransferLeg2PlaceHolder;
        private CallModel _conferenceLeg1;
        private CallModel _conferenceLeg2;
        /// <summary>
        /// Replaced on every timer start; null until the first start, hence the null-conditional
        /// calls.
        /// </summary>
        private CancellationTokenSource _holdCancelTokenSource;

        public CallStore(ILogService logService, IUserPreferenceCacheService userPreferenceCacheService, IDispatcherProvider dispatcherProvider, ITaskFactory taskFactory, ICloudHubService cloudHubService)
        {
            _logService = logService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _dispatcherProvider = dispatcherProvider;
            _taskFactory = taskFactory;
            _cloudHubService = cloudHubService;
            // Both collections are created once and never reassigned; lookups in this class search
            // Calls only.
            Calls = new ObservableCollection<CallModel>();
            LiveCalls = new ObservableCollection<CallModel>();
        }

        /// <summary>
        /// Resets only the slots; legs and collections are left as they are.
        /// </summary>
        public void Setup()
        {
            ExpandedActiveCall = null;
            CollapsedActiveCall1 = null;
            CollapsedActiveCall2 = null;
        }

        /// <summary>
        /// Cancels any pending transfer timer first so its action cannot fire against the emptied
        /// store; leg references are not reset here.
        /// </summary>
        public void TearDown()
        {
            StopTransferHoldTimer();
            Calls.Clear();
            LiveCalls.Clear();
            ExpandedActiveCall = null;
            CollapsedActiveCall1 = null;
            CollapsedActiveCall2 = null;
        }
        
        public CallModel TransferLeg1
        {
            get => _transferLeg1;
            set
            {
                // SetProperty returns true only on a real change, so storage updates and the
                // callwell resync happen only then.
                if (SetProperty(ref _transferLeg1, value))
                {
                    if (_transferLeg1 == null)
                    {
                        CiscoTransferLeg2PlaceHolder = null;
                    }

                    _cloudHubService.Storage.TransferLeg1 = value;
                    _cloudHubService.ResyncCurrentPbxCallwell();
                }

                // Raised on every assignment, even an unchanged one, because CanSwap depends on
                // this leg.
                RaisePropertyChanged(nameof(CanSwap));
            }
        }

        public CallModel TransferLeg2
        {
            get => _transferLeg2;
            set
            {
                if (SetProperty(ref _transferLeg2, value))
                {
                    _cloudHubService.Storage.TransferLeg2 = value;
                }

                // Checked outside the change test, so assigning the same non-null call again still
                // clears the placeholder.
                if (_transferLeg2 != null)
                {
                    CiscoTransferLeg2PlaceHolder = null;
                }
            }
        }

        public CallModel CiscoTransferLeg2PlaceHolder
        {
            get => _ciscoTransferLeg2PlaceHolder;
            set => SetProperty(ref _ciscoTransferLeg2PlaceHolder, value);
        }

        public CallModel ExpandedActiveCall
        {
            get => _expandedActiveCall;
            private set => SetProperty(ref _expandedActiveCall, value);
        }

        public CallModel CollapsedActiveCall1
        {
            get => _collapsedActiveCall1;
            private set => SetProperty(ref _collapsedActiveCall1, value);
        }

        public CallModel CollapsedActiveCall2
        {
            get => _collapsedActiveCall2;
            private set => SetProperty(ref _collapsedActiveCall2, value);
        }

        public CallModel ConferenceLeg1
        {
            get => _conferenceLeg1;
            private set
            {
                // Only leg 1 triggers a callwell resync; leg 2 changes only update storage.
                if (SetProperty(ref _conferenceLeg1, value))
                {
                    _cloudHubService.Storage.ConferenceLeg1 = value;
                    _cloudHubService.ResyncCurrentPbxCallwell();
                }

                RaisePropertyChanged(nameof(CanSwap));
            }
        }

        public CallModel ConferenceLeg2
        {
            get => _conferenceLeg2;
            private set
            {
                if (SetProperty(ref _conferenceLeg2, value))
                {
                    _cloudHubService.Storage.ConferenceLeg2 = value;
                }
            }
        }

        public ObservableCollection<CallModel> Calls { get; }

        public ObservableCollection<CallModel> LiveCalls { get; }

        /// <summary>
        /// Set the call to active.  Optionally include a call to deactivate, which will replace the active spot that was
        /// occupied by the deactivated call (if specified and it was in fact active).
        /// </summary>
        /// <returns>A call that was bumped to make room for the activated one, if any.</returns>
        public CallModel SetActiveCall(CallModel callToActivate, CallModel callToDeactivate = null)
        {
            CallModel callToBump = null;

            // 0 leaves the expanded slot alone; 1 or 2 swaps the call in Collapsed1 or Collapsed2
            // into the expanded slot afterwards. Every successful InsertCollapsedCall leaves the
            // new call in Collapsed1, so type 1 promotes it.
            int bumpType = 0;
            // Branch order matters: the next test, ExpandedActiveCall == callToDeactivate, also
            // matches when both are null, so with an empty expanded slot and nothing to deactivate
            // the call goes straight into it.
            if (ExpandedActiveCall == callToActivate)
            {
                // Attempted to activate the bigger UI call twice
                if(callToDeactivate != null)
                {
                    if(CollapsedActiveCall1 == callToDeactivate)
                    {
                        CollapsedActiveCall1 = null;
                    }
                    else if (CollapsedActiveCall2 == callToDeactivate)
                    {
                        CollapsedActiveCall2 = null;
                    }
                    else
                    {
                        // Trying to deactivate something other than an active call
                        _logService.Error("Unexpected call store state upon activation, call to deactivate is not a UI active call");
                    }
                }
            }
            else if (ExpandedActiveCall == callToDeactivate)
            {
                // Swap the deactivated ExpandedActiveCall to callToActivate
                ExpandedActiveCall = callToActivate;
            }
            else if (CollapsedActiveCall1 == callToActivate)
            {
                // Attempted to activate the small UI call twice
                if (callToDeactivate != null)
                {
                    if (CollapsedActiveCall2 == callToDeactivate)
                    {
                        CollapsedActiveCall2 = null;
                    }
                    else
                    {
                        // Trying to deactivate something other than an active call
                        _logService.Error("Unexpected call store state upon activation, call to deactivate is not a UI active call");
                    }
                }
                // The call already sits in Collapsed1; type 1 swaps it with the expanded call.
                bumpType = 1;
            }
            else if (CollapsedActiveCall2 == callToActivate)
            {
                // Attempted to activate the second small UI call twice
                if (callToDeactivate != null)
                {
                    if (CollapsedActiveCall1 == callToDeactivate)
                    {
                        CollapsedActiveCall1 = null;
                    }
                    else
                    {
                        // Trying to deactivate something other than an active call
                        _logService.Error("Unexpected call store state upon activation, call to deactivate is not a UI active call");
                    }
                }

                // Same as above for Collapsed2.
                bumpType = 2;
            }
            else if (callToDeactivate == null)
            {
                // With null as the call to replace, this fills the first empty collapsed slot; if
                // only Collapsed2 was empty, the old Collapsed1 shifts down into it.
                if (InsertCollapsedCall(null, callToActivate))
                {
                    // CollapsedActiveCall1 or CollapsedActiveCall2 was empty so just replaced it with the call to active
                    bumpType = 1;
                }
                else if (ExpandedActiveCall != null && ExpandedActiveCall.CallState == CallUiStates.OnHold)
                {
                    // With no free slot, only an OnHold expanded call may be evicted; it is
                    // returned to the caller and leaves the UI.
                    callToBump = ExpandedActiveCall;
                    ExpandedActiveCall = callToActivate;
                    bumpType = 0;
                }
                else
                {
                    // BIG PROBLEM - No call to deactivate and no open slot on the UI
                    _logService.Error("Unexpected call store state upon activation, no call to deactivate and no empty slot on UI");
                }
            }
            else if (InsertCollapsedCall(callToDeactivate, callToActivate))
            {
                // Deactivated call was in the CollapsedActiveCall1 or CollapsedActiveCall2 slot and the callToActivate is now in its place
                bumpType = 1;
            }
            else
            {
                // BIG PROBLEM - Unexpected call state, there was a call to deactivate but we wern't able free up a slot on the UI
                _logService.Error("Unexpected call store state upon activation, call to deactivate is not a UI active call, can't free a slot on the UI");
            }

            // Example: Expanded A Online, Collapsed1 empty, activate B. B lands in Collapsed1,
            // type 1 makes B expanded and A collapsed. Had A been OnHold, Collapsed1 would stay
            // empty and A would be returned. With no expanded call the swap is skipped and
            // compaction promotes instead.
            if (bumpType != 0 && ExpandedActiveCall != null)
            {
                var temp = ExpandedActiveCall;
                if (bumpType == 1)
                {
                    ExpandedActiveCall = CollapsedActiveCall1;
                    CollapsedActiveCall1 = temp.CallState == CallUiStates.OnHold ? null : temp;
                }
                else if (bumpType == 2)
                {
                    ExpandedActiveCall = CollapsedActiveCall2;
                    CollapsedActiveCall2 = temp.CallState == CallUiStates.OnHold ? null : temp;
                }

                if (temp.CallState == CallUiStates.OnHold)
                {
                    callToBump = temp;
                }
            }

            // Counted before compaction, and only when at least two slots are filled.
            if (ExpandedActiveCall != null && CollapsedActiveCall1 != null)
            {
                _logService.Kpi(CollapsedActiveCall2 != null ? "3 Active Calls" : "2 Active Calls");
            }

            // Closes any gap left by the moves above or by an OnHold call being dropped.
            MoveCollapsedCallsUp();

            return callToBump;
        }

        public void RemoveActiveCall(CallModel callModel)
        {
            // Clears every slot that holds the call, then compacts; a call in no slot is ignored,
            // and Calls and the legs are untouched.
            if (ExpandedActiveCall == callModel || CollapsedActiveCall1 == callModel || CollapsedActiveCall2 == callModel)
            {
                if (ExpandedActiveCall == callModel)
                {
                    ExpandedActiveCall = null;
                }

                if (CollapsedActiveCall1 == callModel)
                {
                    CollapsedActiveCall1 = null;
                }

                if (CollapsedActiveCall2 == callModel)
                {
                    CollapsedActiveCall2 = null;
                }

                MoveCollapsedCallsUp();
            }
        }

        private void MoveCollapsedCallsUp()
        {
            // Three passes are enough to close any gap in the three slots.
            if (CollapsedActiveCall1 == null && CollapsedActiveCall2 != null)
            {
                CollapsedActiveCall1 = CollapsedActiveCall2;
                CollapsedActiveCall2 = null;
            }

            // Example: Expanded empty, Collapsed1 Y, Collapsed2 Z; this pass makes Y expanded, and
            // the next moves Z into Collapsed1.
            if (ExpandedActiveCall == null && CollapsedActiveCall1 != null)
            {
                ExpandedActiveCall = CollapsedActiveCall1;
                CollapsedActiveCall1 = null;
            }

            if (CollapsedActiveCall1 == null && CollapsedActiveCall2 != null)
            {
                CollapsedActiveCall1 = CollapsedActiveCall2;
                CollapsedActiveCall2 = null;
            }
        }

        /// <summary>
        /// Returns false when neither collapsed slot holds toDeactivate. When it is in Collapsed2,
        /// the Collapsed1 call moves down so the inserted call always ends in Collapsed1.
        /// </summary>
        private bool InsertCollapsedCall(CallModel toDeactivate, CallModel toInsert)
        {
            if (CollapsedActiveCall1 == toDeactivate)
            {
                CollapsedActiveCall1 = toInsert;
                return true;
            }

            if (CollapsedActiveCall2 == toDeactivate)
            {
                CollapsedActiveCall2 = CollapsedActiveCall1;
                CollapsedActiveCall1 = toInsert;
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Blocked while a transfer or conference is in progress; both leg 1 setters raise the
        /// change notice.
        /// </summary>
        public bool CanSwap => TransferLeg1 == null && ConferenceLeg1 == null;

        public CallModel Swap(CallModel callModel)
        {
            // Decided from the expanded call's state before any slot moves; an OnHold expanded
            // call is not swapped down but returned.
            var callToBump = ExpandedActiveCall?.CallState == CallUiStates.OnHold ? ExpandedActiveCall : null;

            if (CollapsedActiveCall1 == callModel)
            {
                // Example: Expanded A OnHold, Collapsed1 B; Swap(B) leaves Collapsed1 empty, makes
                // B expanded and returns A, and compaction then moves Collapsed2 up.
                CollapsedActiveCall1 = callToBump == null ? ExpandedActiveCall : null;
                ExpandedActiveCall = callModel;
            }

            if (CollapsedActiveCall2 == callModel)
            {
                CollapsedActiveCall2 = callToBump == null ? ExpandedActiveCall : null;
                ExpandedActiveCall = callModel;
            }

            MoveCollapsedCallsUp();

            return callToBump;
        }

        /// <summary>
        /// Lazy iterator in slot order, so it reflects the slots as they are when enumerated.
        /// </summary>
        public IEnumerable<CallModel> GetActiveCalls()
        {
            if (ExpandedActiveCall != null)
            {
                yield return ExpandedActiveCall;
            }

            if (CollapsedActiveCall1 != null)
            {
                yield return CollapsedActiveCall1;
            }

            if (CollapsedActiveCall2 != null)
            {
                yield return CollapsedActiveCall2;
            }
        }

        public IEnumerable<CallModel> GetActiveOnlineCalls()
        {
            return GetActiveCalls().Where(c => c.CallState == CallUiStates.Online);
        }

        public CallModel GetActiveCallWithDevice(CallModel callModel)
        {
            // Finds another slot call already using the same device; only OnHold is excluded, so
            // OnHoldLocal and OnHoldRemote calls still count.
            return GetActiveCalls().FirstOrDefault(
                ac => ac != callModel &&
                      ac.DeviceTarget == callModel.DeviceTarget &&
                      ac.CallState != CallUiStates.OnHold);
        }

        public CallModel GetActiveCallWithDevice(AudioDeviceTarget deviceTarget)
        {
            return GetActiveCalls().FirstOrDefault(
                ac => ac.DeviceTarget == deviceTarget &&
                      ac.CallState != CallUiStates.OnHold);
        }

        public CallModel GetCallModelFromCallId(string callId)
        {
            // First match in Calls, ended calls included.
            return Calls.FirstOrDefault(cl => string.Equals(cl.CallId, callId));
        }

        public CallModel GetCallModelFromGlobalCallId(string globalCallId)
        {
            // Matches the argument against UniqueCallIdentifier among calls not ended, then
            // returns the match only if its GlobalCallId is non-empty; otherwise null.
            var callModel = Calls.FirstOrDefault(cl => !cl.IsEnded && string.Equals(cl.UniqueCallIdentifier, globalCallId));
            if (!string.IsNullOrEmpty(callModel?.GlobalCallId))
            {
                return callModel;
            }

            return null;
        }

        public CallModel GetCallModelFromRemoteTag(string remoteTag)
        {
            // LastOrDefault makes the last matching call in Calls order win.
            return Calls.LastOrDefault(
                cl => !cl.IsEnded && cl.ExtendedSipInstances.Any(
                    esi => esi.RemoteTag.IsSameRemoteTag(remoteTag)));
        }

        public bool IsAnyConferenceAwaitingComplete()
        {
            // True while conference leg 1 is set, off the UI and not ended, and some slot call was
            // started with InitiatedConference.
            return ConferenceLeg1 != null
                   && !ConferenceLeg1.IsActiveOnUi
                   && !ConferenceLeg1.IsEnded
                   && GetActiveCalls().Any(ac => ac.CallStartAction == CallStartAction.InitiatedConference);
        }

        public bool IsMakingCallOnThreeWayConferenceCallDeviceWhenAutoHold(AudioDeviceTarget targetDevice)
        {
            // A null Pbx preference counts as AutoHold off, and AudioDeviceTarget.None never
            // matches.
            if (_userPreferenceCacheService.Pbx?.AutoHold ?? false)
            {
                if (targetDevice == AudioDeviceTarget.None)
                {
                    return false;
                }

                return GetActiveCalls().FirstOrDefault(
                    c => c.Is3WayConference &&
                         c.CallState == CallUiStates.Online &&
                         c.DeviceTarget == targetDevice) != null;
            }

            return false;
        }

        public void ReplaceActive(CallModel replacement, CallModel toReplace)
        {
            // Replaces in place in every slot holding toReplace, with no compaction afterwards.
            if (ExpandedActiveCall == toReplace)
            {
                ExpandedActiveCall = replacement;
            }

            if (CollapsedActiveCall1 == toReplace)
            {
                CollapsedActiveCall1 = replacement;
            }

            if (CollapsedActiveCall2 == toReplace)
            {
                CollapsedActiveCall2 = replacement;
            }
        }

        /// <summary>
        /// Deactivate the passed in call and take the second spot and put it into the first.
        /// It is assumed that if the second or first spots are empty they are the end of the
        /// active UI calls.  We only need to handle inserting call a single call, if one needs
        /// to be moved it should be moved before it can be activated via <see cref="SetActiveCall"/>.
        /// </summary>
        /// <returns>The call that was removed from the active collection.</returns>
        public CallModel DeactivateCallFromCollapsedArea(CallModel callToDeactivate)
        {
            // Null, or a call in neither collapsed slot, returns null; the expanded slot is never
            // touched. Example: Collapsed1 A, Collapsed2 B; deactivating A leaves B in Collapsed1
            // and Collapsed2 empty.
            if (callToDeactivate != null)
            {
                if (CollapsedActiveCall1 == callToDeactivate)
                {
                    CollapsedActiveCall1 = CollapsedActiveCall2;
                    CollapsedActiveCall2 = null;
                    return callToDeactivate;
                }

                if (CollapsedActiveCall2 == callToDeactivate)
                {
                    CollapsedActiveCall2 = null;
                    return callToDeactivate;
                }
            }

            return null;
        }

        public void SetConferenceLeg1(CallModel callModel)
        {
            // Setting leg 1 always clears leg 2, starting a fresh pair.
            ConferenceLeg1 = callModel;
            ConferenceLeg2 = null;
        }

        public void SetConferenceLeg2(CallModel callModel)
        {
            ConferenceLeg2 = callModel;
        }

        public void EstablishConference()
        {
            // Expects ConferenceLeg1 to be set; it is dereferenced unchecked. Its contact and
            // speed-dial link are dropped before both legs are released.
            ConferenceLeg1.ContactId = 0;
            if (ConferenceLeg1.SpeedDial != null)
            {
                ConferenceLeg1.TargetSpeedDialUnlinked = true;
            }

            ConferenceLeg1 = null;
            ConferenceLeg2 = null;
        }

        public void ClearConference()
        {
            // Flags on the legs are reset first because the references are gone once the legs are
            // nulled.
            if (ConferenceLeg1 != null)
            {
                ConferenceLeg1.IsInJoinConference = false;
                ConferenceLeg1.OtherConferenceCall = null;
            }

            if (ConferenceLeg2 != null)
            {
                ConferenceLeg2.IsInJoinConference = false;
                ConferenceLeg2.OtherConferenceCall = null;
            }

            ConferenceLeg1 = null;
            ConferenceLeg2 = null;
        }

        /// <summary>
        /// Only breaks the mutual OtherConferenceCall links; slots and legs are left unchanged.
        /// </summary>
        public void End3WayConference(CallModel callModel, CallModel callModelOtherConferenceCall)
        {
            if (callModel != null)
            {
                callModel.OtherConferenceCall = null;
            }

            if (callModelOtherConferenceCall != null)
            {
                callModelOtherConferenceCall.OtherConferenceCall = null;
            }
        }
       
        public void StartTransferHoldTimer(double holdTimeInSecond, Action executionTask)
        {
            // Each start replaces any pending timer, so at most one transfer hold action is
            // outstanding.
            TransferHoldCall(_taskFactory, _dispatcherProvider, TimeSpan.FromSeconds(holdTimeInSecond), executionTask);
        }

        public void StopTransferHoldTimer()
        {
            // Only cancels; the source is disposed when the next timer starts.
            _holdCancelTokenSource?.Cancel();
        }

        public bool IsActiveOnUI(CallModel callModel)
        {
            return callModel == ExpandedActiveCall
                   || callModel == CollapsedActiveCall1
                   || callModel == CollapsedActiveCall2;
        }

        private void TransferHoldCall(ITaskFactory taskFactory, IDispatcherProvider dispatcherProvider, TimeSpan timeSpan,
            Action executionTask)
        {
            // The previous delay is cancelled so its continuation sees a cancelled token and does
            // nothing.
            _holdCancelTokenSource?.Cancel();
            _holdCancelTokenSource?.Dispose();
            _holdCancelTokenSource = new CancellationTokenSource();

            // The token goes in as the continuation state, captured now, so later replacement of
            // the field does not change what this continuation checks.
            taskFactory.Delay(timeSpan, _holdCancelTokenSource.Token).ContinueWith(
                (task, cancellationToken) =>
                {
                    var localToken = (CancellationToken)cancellationToken;
                    dispatcherProvider.Dispatcher.Invoke(() =>
                    {
                        // Checked on the dispatcher just before running, so a stop issued after
                        // the delay ends but before dispatch still prevents the action; it also
                        // runs only while transfer leg 1 exists.
                        if (!localToken.IsCancellationRequested)
                        {
                            if (TransferLeg1 != null)
                            {
                                _logService.Kpi("Transfer Hold Timed Out");
                                executionTask();
                            }
                        }
                    });
                }, _holdCancelTokenSource.Token);
        }

        public bool CanJoin3WayBBConference(CallModel callModel)
        {
            // Passes large conferences off and the count of filled slots, so it needs exactly one
            // call on the UI plus conference leg 1 set and leg 2 empty.
            return CallModelExtension.CanJoinConference(ConferenceLeg1, ConferenceLeg2, callModel.CallState, false, GetActiveCalls().Count());
        }
    }
}
