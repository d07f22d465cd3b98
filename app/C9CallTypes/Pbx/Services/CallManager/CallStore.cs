using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using Prism.Mvvm;
using C9Logging.Contracts;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using MineTra.Contracts;
using C9CallTypes.Pbx.Contracts;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Concurrency;
using C9CloudHub.Contracts.Services;

namespace C9CallTypes.Pbx.Services.CallManager
{
    /// <summary>
    /// Holds the three on-screen call slots (one expanded card, two collapsed cards) plus the
    /// transfer and three-way conference legs. Leg changes are mirrored into the cloud hub storage,
    /// and the slot moves keep the cards packed from the top.
    /// </summary>
    public class CallStore : BindableBase, ICallStore
    {
        /// <summary>
        /// Both collections start empty and are never replaced, so bindings to Calls and LiveCalls
        /// stay valid for the whole lifetime of the store.
        /// </summary>
        public CallStore(
            ILogService logService,
            IUserPreferenceCacheService userPreferenceCacheService,
            IDispatcherProvider dispatcherProvider,
            ITaskFactory taskFactory,
            ICloudHubService cloudHubService)
        {
            _logService = logService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _dispatcherProvider = dispatcherProvider;
            _taskFactory = taskFactory;
            _cloudHubService = cloudHubService;
            Calls = new ObservableCollection<ICallModel>();
            LiveCalls = new ObservableCollection<ICallModel>();
        }

        /// <summary>
        /// Resets only the three UI slots. Leg state, the calls collections and the hold timer are
        /// left as they are.
        /// </summary>
        public void Setup()
        {
            ExpandedActiveCall = null;
            CollapsedActiveCall1 = null;
            CollapsedActiveCall2 = null;
        }

        /// <summary>
        /// Cancels any pending transfer hold first, so a queued timeout cannot run its action
        /// against a store that has just been cleared.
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

        #region Call leg states
        /// <summary>
        /// Transfer Leg 1
        /// </summary>
        public ICallModel TransferLeg1
        {
            get => _transferLeg1;
            set
            {
                if (SetProperty(ref _transferLeg1, value))
                {
                    // Will null out the CiscoTransferLeg2PlaceHolder property when TransferLeg1 is null.
                    // Placing this code inside TransferLeg1's setter ensures that the property is set
                    // to null at the start of a legtimate transfer process, not at the end
                    // of a transfer process when the TransferLeg1 is set to null. This is required 
                    // for the phone app's UI logic for Cisco.
                    if (_transferLeg1 == null)
                    {
                        CiscoTransferLeg2PlaceHolder = null;
                    }

                    // Storage is written before the resync, so the resync sees the new leg. Both
                    // run only when the value actually changed.
                    _cloudHubService.Storage.TransferLeg1 = value;
                    _cloudHubService.ResyncCurrentPbxCallwell();
                }
                // Raised even when the value is unchanged, because CanSwap depends on both
                // TransferLeg1 and ConferenceLeg1.
                RaisePropertyChanged(nameof(CanSwap));
            }
        }

        /// <summary>
        /// Transfer Leg 2
        /// </summary>
        public ICallModel TransferLeg2
        {
            get => _transferLeg2;
            set
            {
                if (SetProperty(ref _transferLeg2, value))
                {
                    _cloudHubService.Storage.TransferLeg2 = value;
                }

                // Will null out the CiscoTransferLeg2PlaceHolder property when TransferLeg2 is set to a none null value. 
                // Placing this code inside TransferLeg2's setter ensures that the property is set
                // to null at the right time across all PBXs. TransferLeg2's set to CiscoTransferLeg2PlaceHolder triggers
                // the Cisco resume call flows (e.g. resume call after place a call). But a circular error when TransferLeg2 
                // is set to a none null, while CiscoTransferLeg2Placeholder is also set to non null. This code ensured that does
                // not happen.
                if (_transferLeg2 != null)
                {
                    // This runs on every non-null assignment, even when SetProperty reported no
                    // change.
                    CiscoTransferLeg2PlaceHolder = null;
                }
            }
        }

        public ICallModel CiscoTransferLeg2PlaceHolder
        {
            get => _ciscoTransferLeg2PlaceHolder;
            set => SetProperty(ref _ciscoTransferLeg2PlaceHolder, value);
        }

        /// <summary>
        /// 3WayConfLeg1 (New)
        /// </summary>
        public ICallModel ConferenceLeg1
        {
            get => _conferenceLeg1;
            private set
            {
                if (SetProperty(ref _conferenceLeg1, value))
                {
                    _cloudHubService.Storage.ConferenceLeg1 = value;
                    _cloudHubService.ResyncCurrentPbxCallwell();
                }

                // Raised on every set, since clearing either leg can make swapping allowed again.
                RaisePropertyChanged(nameof(CanSwap));
            }
        }

        /// <summary>
        /// 3WayConfLeg2 (Orignial Active)
        /// </summary>
        public ICallModel ConferenceLeg2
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
        #endregion Call leg states

        #region UI state store
        public ICallModel ExpandedActiveCall
        {
            get => _expandedActiveCall;
            private set => SetProperty(ref _expandedActiveCall, value);
        }

        public ICallModel CollapsedActiveCall1
        {
            get => _collapsedActiveCall1;
            private set => SetProperty(ref _collapsedActiveCall1, value);
        }

        public ICallModel CollapsedActiveCall2
        {
            get => _collapsedActiveCall2;
            private set => SetProperty(ref _collapsedActiveCall2, value);
        }

        /// <summary>
        /// Store calls here. These calls are added by the server. 
        /// Regardless if they are on hold or active.
        /// </summary>
        public ObservableCollection<ICallModel> Calls { get; }

        /// <summary>
        /// Created local live calls here. 
        ///  - These created local live calls are added only on call end, to display the live call summary then remove it. 
        ///  - To display call summary for a call with an id, we may first get the current call model that was created 
        ///     on the server, then add on end. 
        ///  - For the cases of conference calls and transfers where server does not add new call to Calls, we will need to 
        ///     create a new live call. 
        /// </summary>
        public ObservableCollection<ICallModel> LiveCalls { get; }

        /// <summary>
        /// Updates the store based on the new active-call-to-be-put and the soon-to-be inactive call.
        /// Expecting the calls from the server.
        ///
        /// There are 4 possible proccessing
        /// a - returns the expanded active call with several proccessing
        /// 1. Active is null (Although it shows two Active Calls on the UI), so the UI is not yet synced.
        /// 2. Swap active calls between expanded and collapsed active cards.
        /// 3. Active call is already on the UI, no action necessary.
        /// Outcomes: The expanded and unexpanded active calls of the store are sorted correctly from top to bottom.
        /// </summary>
        /// <param name="callToActivate">The given call to put active.</param>
        /// <param name="callToDeactivate">The given call to deactivate.</param>
        /// <returns>The ICallModel object that is to be held. </returns>
        public ICallModel SetActiveCall(ICallModel callToActivate, ICallModel callToDeactivate = null)
        {
            // Only calls found in the OnHold state when they leave the expanded card are returned.
            // Callers must hold that call on the server side.
            var previousCallToHold = null as ICallModel;
            var swapMode = 0; // 0: no swap, 1: active1 to active, 2: active2 to active            

            // Case1: callToActivate is already on the active UI area.
            if (ExpandedActiveCall == callToActivate)
            {
                // Do nothing except clean up the UI based on the second input callToDeactive
                // if callToDeactivate is in the collapsed card, clean up the collapsed area.
                if (callToDeactivate is not null)
                {
                    if (CollapsedActiveCall1 == callToDeactivate)
                    {
                        CollapsedActiveCall1 = null;
                    }
                    else if (CollapsedActiveCall2 == callToDeactivate)
                    {
                        CollapsedActiveCall2 = null;
                    }
                    else
                    {
                        _logService.Error("Unexpected call store state upon activation, call to deactivate is not a UI active call");
                    }
                }
                swapMode = 0;
            }
            // Case2: Expanded Active Card to swap.
            else if (ExpandedActiveCall == callToDeactivate)
            {
                ExpandedActiveCall = callToActivate;
                swapMode = 0;
            }
            // Case3: Collapsed Active Card to swap with 1.
            else if (CollapsedActiveCall1 == callToActivate)
            {
                if (callToDeactivate is not null)
                {
                    if (CollapsedActiveCall2 == callToDeactivate)
                    {
                        CollapsedActiveCall2 = null;
                    }
                    else
                    {
                        _logService.Error("Unexpected call store state upon activation, call to deactivate is not a UI active call");
                    }
                }
                swapMode = 1;
            }
            // Case4: Collapsed Active Card to swap with 2.
            else if (CollapsedActiveCall2 == callToActivate)
            {
                if (callToDeactivate is not null)
                {
                    if (CollapsedActiveCall1 == callToDeactivate)
                    {
                        CollapsedActiveCall1 = null;
                    }
                    else
                    {
                        _logService.Error("Unexpected call store state upon activation, call to deactivate is not a UI active call");
                    }
                }
                swapMode = 2;
            }
            // Case5: Not in active call store and no call to replace as input. 
            // First try to put call to the collapsed area. 
            // if no space in collasped area, put callToActivate to Expanded
            // Hold the callToDeactivate to go to the collpased area.
            else if (callToDeactivate is null)
            {
                // Passing null fills the first empty collapsed slot. If slot 1 is empty the call
                // goes there; if only slot 2 is empty, slot 1 shifts down into it. The call then
                // moves to the expanded card through swap mode 1.
                if (InsertCollapsedCall(null, callToActivate))
                {
                    swapMode = 1;
                }
                else if (ExpandedActiveCall is not null && ExpandedActiveCall.CallState == CallUiStates.OnHold)
                {
                    //The expanded card should be holding a call.
                    previousCallToHold = ExpandedActiveCall;
                    ExpandedActiveCall = callToActivate;
                    swapMode = 0;
                }
                else
                {
                    _logService.Error("Unexpected call store state upon activation, no call to deactivate and no empty slot on UI");
                }
            }
            // Case6: Not in active call store and has call to replace as input. 
            else
            {
                // Replace regardless if the call to deactivate is in Expanded or Collapsed card. 
                if (InsertCollapsedCall(callToDeactivate, callToActivate))
                {
                    swapMode = 1;
                }
                else
                {
                    _logService.Error("Unexpected call store state upon activation, call to deactivate is not a UI active call, can't free a slot on the UI");
                }
            }

            // Swap modes only do something when there is an expanded call to trade places with.
            // Otherwise MoveCollapsedCallsUp promotes the collapsed call.
            if (swapMode != 0 && ExpandedActiveCall is not null)
            {
                var temp = ExpandedActiveCall;

                if (swapMode == 1)
                {
                    ExpandedActiveCall = CollapsedActiveCall1;
                    // A held call is dropped from the cards instead of being kept collapsed.
                    // Example: expanded A is OnHold and B is in slot 1; after the swap B is
                    // expanded, slot 1 is empty, and A is returned.
                    CollapsedActiveCall1 = temp.CallState == CallUiStates.OnHold ? null : temp;
                }
                else if (swapMode == 2)
                {
                    ExpandedActiveCall = CollapsedActiveCall2;
                    CollapsedActiveCall2 = temp.CallState == CallUiStates.OnHold ? null : temp;
                }

                if (temp.CallState == CallUiStates.OnHold)
                {
                    previousCallToHold = temp;
                }
            }

            // The KPI counts the calls on screen only when at least two cards are filled.
            if (ExpandedActiveCall is not null && CollapsedActiveCall1 is not null)
            {
                _logService.Kpi(CollapsedActiveCall2 is not null ? "3 Active Calls" : "2 Active Calls");
            }

            // Repacks after every path, so an empty expanded card or an empty slot 1 never sits
            // above a filled slot.
            MoveCollapsedCallsUp();
            return previousCallToHold;
        }

        public void RemoveActiveCall(ICallModel callModel)
        {
            // Only calls on the Active UI area should be removed from the Active Call store.
            // Sometimes, the message from server about a call to be removed may be received
            // after the call is on Calls history store and removed from the Active Call store. 
            // Do nothing in this case.
            if (ExpandedActiveCall != callModel &&
                CollapsedActiveCall1 != callModel &&
                CollapsedActiveCall2 != callModel)
            {
                return;
            }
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

        /// <summary>
        /// If ExpandedActiveCall is null and CollapsedActiveCall1 is not, move collapsed call 1 to expanded.
        /// If CollapsedActiveCall1 is null and CollapsedActiveCall2 is not, move collapsed call 2 to collased call 1.
        /// </summary>
        private void MoveCollapsedCallsUp()
        {
            // Slot 2 moves up to an empty slot 1 before and after the expanded card is filled, so
            // no empty card is left above a filled one.
            if (CollapsedActiveCall1 is null && CollapsedActiveCall2 is not null)
            {
                CollapsedActiveCall1 = CollapsedActiveCall2;
                CollapsedActiveCall2 = null;
            }

            if (ExpandedActiveCall is null && CollapsedActiveCall1 is not null)
            {
                ExpandedActiveCall = CollapsedActiveCall1;
                CollapsedActiveCall1 = null;
            }

            if (CollapsedActiveCall1 is null && CollapsedActiveCall2 is not null)
            {
                CollapsedActiveCall1 = CollapsedActiveCall2;
                CollapsedActiveCall2 = null;
            }
        }

        private bool InsertCollapsedCall(ICallModel toDeactivate, ICallModel toInsert)
        {
            // Matches on equality, so toDeactivate == null means "first empty slot". Slot 1 is
            // checked before slot 2.
            if (CollapsedActiveCall1 == toDeactivate)
            {
                CollapsedActiveCall1 = toInsert;
                return true;
            }
            if (CollapsedActiveCall2 == toDeactivate)
            {
                // Replacing slot 2 moves slot 1 down, so the newly inserted call always lands in
                // slot 1.
                CollapsedActiveCall2 = CollapsedActiveCall1;
                CollapsedActiveCall1 = toInsert;
                return true;
            }
            return false;
        }

        public bool CanSwap => TransferLeg1 is null && ConferenceLeg1 is null;

        /// <summary>
        /// Swaps the given call to put active as front and center.
        /// Expecting the calls from the server.
        /// a - returns the expanded active call with several proccessing
        ///    1. Active is null (Although it shows two Active Calls on the UI), so the UI is not yet synced.
        ///    2. Swap active calls between expanded and collapsed active cards.
        ///    3. Active call is already on the UI, no action necessary.
        /// </summary>
        /// <param name="callModel">The given call to put active</param>
        /// <returns>The ICallModel that cannot currently be swapped. </returns>
        public ICallModel Swap(ICallModel callModel)
        {
            // A null expanded call is treated as Accepted, so nothing is returned and no hold is
            // needed.
            ICallModel previousSwap = (ExpandedActiveCall?.CallState ?? CallUiStates.Accepted) == CallUiStates.OnHold ? ExpandedActiveCall : null;

            // Swap collapsed active card to center.
            if (CollapsedActiveCall1 == callModel)
            {
                // If the expanded call is on hold it is removed from the cards instead of trading
                // places, and it is returned to the caller.
                CollapsedActiveCall1 = previousSwap is null ? ExpandedActiveCall : null;
                ExpandedActiveCall = callModel;
            }

            // Not an else-if: if callModel somehow sat in both slots, both checks would run, and
            // the second would see the already-updated expanded card.
            if (CollapsedActiveCall2 == callModel)
            {
                CollapsedActiveCall2 = previousSwap is null ? ExpandedActiveCall : null;
                ExpandedActiveCall = callModel;
            }

            MoveCollapsedCallsUp();
            return previousSwap;
        }
        #endregion UI state store

        #region Retrievers
        /// <summary>
        /// Yields in card order (expanded, slot 1, slot 2) and skips empty slots, so there are zero
        /// to three results.
        /// </summary>
        public IEnumerable<ICallModel> GetActiveCalls()
        {
            if (ExpandedActiveCall is not null)
            {
                yield return ExpandedActiveCall;
            }
            if (CollapsedActiveCall1 is not null)
            {
                yield return CollapsedActiveCall1;
            }
            if (CollapsedActiveCall2 is not null)
            {
                yield return CollapsedActiveCall2;
            }
        }

        public IEnumerable<ICallModel> GetActiveOnlineCalls()
        {
            return GetActiveCalls().Where(c => c.CallState == CallUiStates.Accepted);
        }

        public ICallModel GetActiveCallWithDevice(ICallModel callModel)
        {
            // Excludes the given call itself and held calls, so it finds another live call that is
            // already using the same audio device.
            return GetActiveCalls().FirstOrDefault(ac => ac != callModel && ac.DeviceTarget == callModel.DeviceTarget && ac.CallState != CallUiStates.OnHold);
        }

        public ICallModel GetActiveCallWithDevice(AudioDeviceTarget deviceTarget)
        {
            return GetActiveCalls().FirstOrDefault(ac => ac.DeviceTarget == deviceTarget && ac.CallState != CallUiStates.OnHold);
        }

        public ICallModel GetCallModelFromCallId(string callId)
        {
            // Returns the first match in Calls, ended or not. A null callId matches only calls
            // whose CallId is null.
            return Calls.FirstOrDefault(cl => string.Equals(cl.CallId, callId));
        }

        public ICallModel GetCallModelFromGlobalCallId(string globalCallId)
        {
            // The lookup matches on UniqueCallIdentifier, but a result is returned only when
            // GlobalCallId is non-empty; otherwise the result is null.
            ICallModel callModel = Calls.FirstOrDefault(cl => !cl.IsEnded && string.Equals(cl.UniqueCallIdentifier, globalCallId));

            if (!string.IsNullOrEmpty(callModel?.GlobalCallId)) return callModel;

            return null;
        }

        public ICallModel GetCallModelFromRemoteTag(string remoteTag)
        {
            // LastOrDefault picks the most recently added live call when several share a remote
            // tag.
            return Calls.LastOrDefault(cl => !cl.IsEnded && cl.ExtendedSipInstances.Any(esi => esi.RemoteTag.IsSameRemoteTag(remoteTag)));
        }
        #endregion Retrievers

        #region Conference
        public bool IsAnyConferenceAwaitingComplete()
        {
            // A conference waits for completion only while leg 1 is off the cards and not ended,
            // and some card is still starting the conference.
            if (ConferenceLeg1 != null && !ConferenceLeg1.IsActiveOnUi && !ConferenceLeg1.IsEnded)
                return GetActiveCalls().Any(ac => ac.CallStartAction == CallStartAction.StartingConference);

            return false;
        }

        public bool IsMakingCallOnThreeWayConferenceCallDeviceWhenAutoHold(AudioDeviceTarget targetDevice)
        {
            if (_userPreferenceCacheService.Pbx?.AutoHold == true)
            {
                // AudioDeviceTarget.None never counts as a conflicting device.
                if (targetDevice == AudioDeviceTarget.None)
                    return false;

                return GetActiveCalls().FirstOrDefault(c => c.Is3WayConference && c.CallState == CallUiStates.Accepted && c.DeviceTarget == targetDevice) != null;
            }
            else
            {
                return false;
            }
        }

        public void ReplaceActive(ICallModel replacement, ICallModel toReplace)
        {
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

        public ICallModel DeactivateCallFromCollapsedArea(ICallModel callToDeactivate)
        {
            if (callToDeactivate != null)
            {
                if (CollapsedActiveCall1 == callToDeactivate)
                {
                    // Slot 2 shifts up so that slot 1 never stays empty while slot 2 is filled.
                    // The expanded card is not touched here.
                    CollapsedActiveCall1 = CollapsedActiveCall2;
                    CollapsedActiveCall2 = null;
                    return callToDeactivate;
                }
                else if (CollapsedActiveCall2 == callToDeactivate)
                {
                    CollapsedActiveCall2 = null;
                    return callToDeactivate;
                }
            }
            return null;
        }

        public void SetConferenceLeg1(ICallModel callModel)
        {
            // Starting a new conference always clears leg 2, so a leg 2 from an earlier attempt
            // cannot carry over.
            ConferenceLeg1 = callModel;
            ConferenceLeg2 = null;
        }

        public void SetConferenceLeg2(ICallModel callModel)
        {
            ConferenceLeg2 = callModel;
        }

        public void EstablishConference()
        {
            // Throws if ConferenceLeg1 is null, so call this only while a conference is being set
            // up.
            ConferenceLeg1.ContactId = 0; // This is so local contact isn't looked up when a 3 Way Conference call is Joined.
            if (ConferenceLeg1.SpeedDial != null)
            {
                ConferenceLeg1.TargetSpeedDialUnlinked = true;
            }
            // Clearing leg 1 also raises CanSwap and resyncs the cloud hub through the setter.
            ConferenceLeg1 = null;
            ConferenceLeg2 = null;
        }

        public void ClearConference()
        {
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

        public void End3WayConference(ICallModel callModel, ICallModel callModelOtherConferenceCall)
        {
            if (callModel != null)
                callModel.OtherConferenceCall = null;

            if (callModelOtherConferenceCall != null)
                callModelOtherConferenceCall.OtherConferenceCall = null;
        }
        #endregion Conference

        #region Transfer move-forward timer
        /// <summary>
        /// Any earlier pending hold is replaced, not added to, so only one timeout can be in
        /// flight.
        /// </summary>
        public void StartTransferHoldTimer(double holdTimeInSecond, Action executionTask)
        {
            TransferHoldCall(_taskFactory, _dispatcherProvider, TimeSpan.FromSeconds(holdTimeInSecond), executionTask);
        }

        public void StopTransferHoldTimer()
        {
            _holdCancelTokenSource?.Cancel();
        }

        public bool IsActiveOnUI(ICallModel callModel)
        {
            return callModel == ExpandedActiveCall || callModel == CollapsedActiveCall1 || callModel == CollapsedActiveCall2;
        }

        private void TransferHoldCall(ITaskFactory taskFactory, IDispatcherProvider dispatcherProvider, TimeSpan timeSpan, Action executionTask)
        {
            // The old source is cancelled before it is disposed, so its timer never acts.
            _holdCancelTokenSource?.Cancel();
            _holdCancelTokenSource?.Dispose();
            _holdCancelTokenSource = new CancellationTokenSource();
            taskFactory.Delay(timeSpan, _holdCancelTokenSource.Token)
                .ContinueWith((task, cancellationToken) =>
                {
                    CancellationToken localToken = (CancellationToken)cancellationToken;
                    // The token is checked again on the dispatcher thread, because a cancel can
                    // arrive after the delay ends but before the UI thread runs this.
                    dispatcherProvider.Dispatcher.Invoke(() =>
                    {
                        if (!localToken.IsCancellationRequested)
                        {
                            //Transfer has been held for the designated amount of time. move forward with transfer
                            if (TransferLeg1 != null)
                            {
                                _logService.Kpi("Transfer Hold Timed Out");
                                executionTask.Invoke();
                            }
                        }
                    });
                }, _holdCancelTokenSource.Token);
        }
        #endregion Transfer Move-forward timer
        
        /// <summary>
        /// Passes false for the fourth flag and the number of calls on the cards as the count.
        /// </summary>
        public bool CanJoin3WayBBConference(ICallModel callModel) => CallModelExtension.CanJoinConference(
                ConferenceLeg1,
                ConferenceLeg2,
                callModel.CallState,
                false,
                GetActiveCalls().Count()
        );

        #region Fields
        private readonly ILogService _logService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly ITaskFactory _taskFactory;
        private readonly ICloudHubService _cloudHubService;

        private ICallModel _expandedActiveCall;
        private ICallModel _collapsedActiveCall1;
        private ICallModel _collapsedActiveCall2;

        private ICallModel _transferLeg1;
        private ICallModel _transferLeg2;
        private ICallModel _ciscoTransferLeg2PlaceHolder;
        private ICallModel _conferenceLeg1;
        private ICallModel _conferenceLeg2;

        private CancellationTokenSource _holdCancelTokenSource;
        #endregion fields
    }
}
