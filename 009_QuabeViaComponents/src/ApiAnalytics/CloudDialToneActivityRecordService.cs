/*
 * Keeps one open cloud dial tone call record per line button and turns each start, event and stop
 * on that record into a comma-separated notes string, which it writes to the activity record
 * store. The public handlers (call-record actions, BoxOn and unsupervised state changes, recording
 * and device toggles) turn what happened into CrAction values and pass them through
 * GenerateCloudDialToneActivityRecord. GetCloudDialToneActivityRecordCrAction only maps a state
 * transition to a CrAction and writes nothing itself. A dictionary keyed by the button's C9RefNum
 * ties the steps together: a start needs no open record, an event or stop needs one, and a stop
 * removes it. CreateActivityRecord reuses the identifier that SetLineAppearanceGatewayUcId puts on
 * the button, and OnLogOff closes any records still open, on the gateway queue.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MineTra.Components.Gateway;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.Models;
using DrameNix.Contracts;
using C9StateMachine;
using QuabeVia.Components.Cdt;
using C9Logging.Contracts;

namespace QuabeVia.Components.ApiAnalytics
{
    public class CloudDialToneActivityRecordService : ICloudDialToneActivityRecordService
    {
        private readonly ILogService _logService;
        /// <summary>
        /// Every notes string built by InsertActivityRecord ends up in this store through
        /// UpdateDbActivityRecord. It also supplies the GUIDs used as call identifiers.
        /// </summary>
        private readonly IActivityRecordStringService _dbActivityRecordStringService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IGatewayService _gatewayService;
        /// <summary>
        /// Supplies the timestamp for new records and the local time, server time and round-trip
        /// values appended to each note.
        /// </summary>
        private readonly IRefreshLoginService _refreshLoginService;
        private readonly IAssemblyService _assemblyService;
        /// <summary>
        /// Used only by UpdateCloudDialToneActivityRecord, to find the leg-one connection and the
        /// connection that matches the button.
        /// </summary>
        private readonly IConnectionStore _connectionStore;
        /// <summary>
        /// Open records keyed by button C9RefNum. An entry is added when a start succeeds, and
        /// removed by a successful stop or by OnLogOff. Every start, event and stop decision is
        /// checked against this map.
        /// </summary>
        private readonly Dictionary<string, CloudDialToneCallRecord> _activeCallRecords = new Dictionary<string, CloudDialToneCallRecord>();

        /// <summary>
        /// Stores the dependencies and does no other work. Records are created only later, when a
        /// start action arrives.
        /// </summary>
        public CloudDialToneActivityRecordService(
            ILogService logService,
            IActivityRecordStringService dbActivityRecordStringService,
            IGatewayService gatewayService,
            IRefreshLoginService refreshLoginService,
            IUserInfoCacheService userInfoCacheService,
            IAssemblyService assemblyService,
            IConnectionStore connectionStore)
        {
            _logService = logService;
            _dbActivityRecordStringService = dbActivityRecordStringService;
            _gatewayService = gatewayService;
            _refreshLoginService = refreshLoginService;
            _userInfoCacheService = userInfoCacheService;
            _assemblyService = assemblyService;
            _connectionStore = connectionStore;
        }

        /// <summary>
        /// Main entry for call-record actions. It rewrites some leg-one cases before handing the
        /// action to GenerateCloudDialToneActivityRecord: it drops a start, adds a start in front
        /// of a connect, or turns an auto release into a user release.
        /// </summary>
        public void UpdateCloudDialToneActivityRecord(CdtExtensionAppearanceModel button, CrAction crAction, List<string> peers, DeviceFailureFlag deviceFailureFlag)
        {
            // Runs before the None check, so an open record's recording file is refreshed even
            // when no record will be written.
            if (_activeCallRecords.TryGetValue(button.C9RefNum, out var callRecord))
            {
                callRecord.UpdateRecordingFile(button);
            }

            // Cr and CrEvent both None means the transition needs no record, as with the default
            // result of GetCloudDialToneActivityRecordCrAction.
            if (crAction.Cr.IsNone && crAction.CrEvent.IsNone)
            {
                return;
            }

            // Either lookup may return null. Each leg-one branch below checks for null before
            // using the result.
            var leg1 = _connectionStore.GetCloudDialToneLeg1();
            var buttonConnection = _connectionStore.Match(button.C9RefNum);

            // This is a special case where MCD places the call on hold
            if (leg1 != null &&
                leg1.InvokeMode == CloudDialToneInvokeMode.CallOnMcdMcd &&
                buttonConnection != null &&
                buttonConnection.Device == leg1.Device &&
                crAction.Cr.IsStart)
            {
                // Only a start for the very model object behind the leg-one connection is dropped.
                // A different model on the same device falls through and starts normally.
                var cdtModel = buttonConnection.Underlying as CdtExtensionAppearanceModel;
                if (cdtModel != null && ReferenceEquals(cdtModel, button))
                {
                    return;
                }
            }

            // A connect on the leg-one device has no start of its own here. A start, Initiated,
            // with a new UCID is written first, so the connect is recorded as an event on an open
            // record.
            if (leg1 != null &&
                leg1.InvokeMode == CloudDialToneInvokeMode.CallOnMcdMcd &&
                buttonConnection != null &&
                buttonConnection.Device == leg1.Device &&
                crAction.Cr.IsEvent &&
                crAction.CrEvent.IsConnect)
            {
                // The connect is written only if the added start succeeded. If a record was
                // already open, the start returns false and the connect is skipped, so nothing is
                // written twice.
                if (GenerateCloudDialToneActivityRecord(new CrAction(Cr.Start, CrEvent.Initiated, CrUcid.Create), button, peers, deviceFailureFlag))
                {
                    GenerateCloudDialToneActivityRecord(crAction, button, peers, deviceFailureFlag);
                }

                return;
            }

            if (crAction.CrEvent.IsAutoRelease)
            {
                // When leg1 is null, the ?. gives null, the as cast gives null, and the auto
                // release goes down the normal path below.
                var transferRequest = leg1?.ConfTransferRequest as CdtCompleteConferenceTransferRequest;
                if (transferRequest != null && transferRequest.LegTwoModel == button)
                {
                    // Auto release of the leg-two model in a conference transfer is recorded as a
                    // user release that clears the UCID, and the original action is not written.
                    GenerateCloudDialToneActivityRecord(new CrAction(Cr.Stop, CrEvent.UserRelease, CrUcid.Clear), button, peers, deviceFailureFlag);
                    return;
                }
            }

            // The action is written unchanged for every case not handled above.
            GenerateCloudDialToneActivityRecord(crAction, button, peers, deviceFailureFlag);
        }

        /// <summary>
        /// Maps a BoxOn transition from previousState to the button's current State into records.
        /// One transition can write more than one record. For example, Active to AllBusy writes a
        /// start and then a Ptt3 event.
        /// </summary>
        public void UpdateBoxOnActivityRecord(CdtExtensionAppearanceModel button, CdtState previousState, List<string> peers, DeviceFailureFlag deviceFailureFlag)
        {
            if (previousState.IsActive)
            {
                // Active to IBusy or AllBusy starts with Initiated, while Active to UBusy starts
                // with Answered.
                if (button.State.IsIBusy)
                {
                    GenerateCloudDialToneActivityRecord(new CrAction(Cr.Start, CrEvent.Initiated), button, peers, deviceFailureFlag);
                }

                if (button.State.IsUBusy)
                {
                    GenerateCloudDialToneActivityRecord(new CrAction(Cr.Start, CrEvent.Answered), button, peers, deviceFailureFlag);
                }

                if (button.State.IsAllBusy)
                {
                    GenerateCloudDialToneActivityRecord(new CrAction(Cr.Start, CrEvent.Initiated), button, peers, deviceFailureFlag);
                    // Needs the start just above to have opened the record. Otherwise the event
                    // finds no record, logs a warning and writes nothing.
                    GenerateCloudDialToneActivityRecord(new CrAction(Cr.Event, CrEvent.Ptt3), button, peers, deviceFailureFlag);
                }
            }
            else if (previousState.IsIBusy)
            {
                if (button.State.IsActive)
                {
                    // IBusy back to Active ends the call as a user release.
                    GenerateCloudDialToneActivityRecord(new CrAction(Cr.Stop, CrEvent.UserRelease), button, peers, deviceFailureFlag);
                }

                if (button.State.IsIBusy)
                {
                    GenerateCloudDialToneActivityRecord(new CrAction(Cr.Event, CrEvent.Barge), button, peers, deviceFailureFlag);
                }

                if (button.State.IsAllBusy)
                {
                    GenerateCloudDialToneActivityRecord(new CrAction(Cr.Event, CrEvent.Ptt3), button, peers, deviceFailureFlag);
                }

                // UBusy after IBusy ends the record only when the state machine is BoxOff. Under
                // any other machine no record is written.
                if (button.State.IsUBusy &&
                    (button.StateMachine == CloudDialToneStateMachine.BoxOff))
                {
                    GenerateCloudDialToneActivityRecord(new CrAction(Cr.Stop, CrEvent.UserRelease), button, peers, deviceFailureFlag);
                }
            }
            else if (previousState.IsUBusy)
            {
                if (button.State.IsActive)
                {
                    // Leaving UBusy for Active is an auto release, unlike IBusy to Active, which
                    // is a user release.
                    GenerateCloudDialToneActivityRecord(new CrAction(Cr.Stop, CrEvent.AutoRelease), button, peers, deviceFailureFlag);
                }

                if (button.State.IsAllBusy)
                {
                    GenerateCloudDialToneActivityRecord(new CrAction(Cr.Event, CrEvent.Ptt3), button, peers, deviceFailureFlag);
                }

                if (button.State.IsUBusy)
                {
                    // UBusy to UBusy is a barge event only while the state machine is BoxOn. Under
                    // BoxOff, for example, it stops the record as a user release.
                    GenerateCloudDialToneActivityRecord(!button.StateMachine.Equals(CloudDialToneStateMachine.BoxOn)
                        ? new CrAction(Cr.Stop, CrEvent.UserRelease)
                        : new CrAction(Cr.Event, CrEvent.Barge), button, peers, deviceFailureFlag);
                }
            }
            else if (previousState.IsAllBusy)
            {
                if (button.State.IsIBusy)
                {
                    // Leaving AllBusy for IBusy or for UBusy under BoxOn is recorded as Ptt1 or
                    // Ptt2 events on the open record, not as a stop.
                    GenerateCloudDialToneActivityRecord(new CrAction(Cr.Event, CrEvent.Ptt1), button, peers, deviceFailureFlag);
                }

                if (button.State.IsUBusy)
                {
                    GenerateCloudDialToneActivityRecord(!button.StateMachine.Equals(CloudDialToneStateMachine.BoxOn)
                        ? new CrAction(Cr.Stop, CrEvent.UserRelease)
                        : new CrAction(Cr.Event, CrEvent.Ptt2), button, peers, deviceFailureFlag);
                }

                if (button.State.IsAllBusy)
                {
                    GenerateCloudDialToneActivityRecord(new CrAction(Cr.Event, CrEvent.Barge), button, peers, deviceFailureFlag);
                }

                if (button.State.IsActive)
                {
                    GenerateCloudDialToneActivityRecord(new CrAction(Cr.Stop, CrEvent.UserRelease), button, peers, deviceFailureFlag);
                }
            }

            // These two checks run after the chain above for any busy previous state. If a stop
            // above already removed the record, a second stop here only logs a warning.
            if ((previousState.IsAllBusy || previousState.IsUBusy || previousState.IsIBusy) && button.State.IsURing)
            {
                GenerateCloudDialToneActivityRecord(new CrAction(Cr.Stop, CrEvent.UserRelease), button, peers, deviceFailureFlag);
            }

            // The call dropping from any busy state to offline, idle, initiated or peer-initiated
            // is an auto release.
            if ((previousState.IsAllBusy || previousState.IsUBusy || previousState.IsIBusy) && (button.State.IsOffline || button.State.IsIdle || button.State.IsInitiated || button.State.IsPeerInitiated))
            {
                GenerateCloudDialToneActivityRecord(new CrAction(Cr.Stop, CrEvent.AutoRelease), button, peers, deviceFailureFlag);
            }
        }

        /// <summary>
        /// Records for a button that is not supervised, driven by cdtStateChange.State and
        /// previousState. Far-end lists are compared only when the button stays AllBusy.
        /// </summary>
        public void UpdateUnsupervisedActivityRecord(CdtExtensionAppearanceModel button, CdtState previousState, CdtStateChange cdtStateChange, List<string> peers, IList<CdtFarEndUserInformation> previousFarEnds, IList<CdtFarEndUserInformation> currentFarEnds, bool isEntering, DeviceFailureFlag deviceFailureFlag)
        {
            if (cdtStateChange.State.IsAllBusy)
            {
                if (previousState.IsAllBusy)
                {
                    // A lost far end wins over a gained one. Previous {A,B} to current {A} is
                    // ConfFarEndUpdate. Previous {A} to current {A,B} is AddConfLeg. Previous
                    // {A,B} to current {A,C} is also ConfFarEndUpdate, because B is missing. Equal
                    // lists give a barge event.
                    if (previousFarEnds.Count > currentFarEnds.Count || previousFarEnds.Any(u => !currentFarEnds.Contains(u)))
                    {
                        GenerateCloudDialToneActivityRecord(new CrAction(Cr.Event, CrEvent.ConfFarEndUpdate), button, peers, deviceFailureFlag);
                    }
                    else if (previousFarEnds.Count < currentFarEnds.Count || currentFarEnds.Any(u => !previousFarEnds.Contains(u)))
                    {
                        GenerateCloudDialToneActivityRecord(new CrAction(Cr.Event, CrEvent.AddConfLeg), button, peers, deviceFailureFlag);
                    }
                    else
                    {
                        GenerateCloudDialToneActivityRecord(new CrAction(Cr.Event, CrEvent.Barge), button, peers, deviceFailureFlag);
                    }
                }
                else if (previousState.IsIConferenceHold)
                {
                    // Entering AllBusy from a conference hold or a plain hold starts a new record
                    // with a Conf or Hold event. Any other previous state starts one with a barge.
                    GenerateCloudDialToneActivityRecord(new CrAction(Cr.Start, CrEvent.Conf), button, peers, deviceFailureFlag);
                }
                else if (previousState.IsIHold)
                {
                    GenerateCloudDialToneActivityRecord(new CrAction(Cr.Start, CrEvent.Hold), button, peers, deviceFailureFlag);
                }
                else
                {
                    GenerateCloudDialToneActivityRecord(new CrAction(Cr.Start, CrEvent.Barge), button, peers, deviceFailureFlag);
                }
            }
            else if (previousState.IsAllBusy)
            {
                // Leaving AllBusy stops the record. Hold states give a hold-type reason, offline
                // or initiated gives an auto release, and the listed user-side states give a user
                // release. Any other target state writes nothing.
                if (cdtStateChange.State.IsIConferenceHold)
                {
                    GenerateCloudDialToneActivityRecord(new CrAction(Cr.Stop, CrEvent.ConfHold), button, peers, deviceFailureFlag);
                }
                else if (cdtStateChange.State.IsIHold)
                {
                    GenerateCloudDialToneActivityRecord(new CrAction(Cr.Stop, CrEvent.Hold), button, peers, deviceFailureFlag);
                }
                else if (cdtStateChange.State.IsOffline || cdtStateChange.State.IsInitiated)
                {
                    GenerateCloudDialToneActivityRecord(new CrAction(Cr.Stop, CrEvent.AutoRelease), button, peers, deviceFailureFlag);
                }
                else if (cdtStateChange.State.IsURing || cdtStateChange.State.IsPeerInitiated || cdtStateChange.State.IsUBusy || cdtStateChange.State.IsIdle || cdtStateChange.State.IsAllHeld || cdtStateChange.State.IsUConferenceHold)
                {
                    GenerateCloudDialToneActivityRecord(new CrAction(Cr.Stop, CrEvent.UserRelease), button, peers, deviceFailureFlag);
                }
            }
        }

        public void StopCdtCallRecordOnEnterBoxOn(CdtExtensionAppearanceModel button, List<string> peers, DeviceFailureFlag deviceFailureFlag)
        {
            // Checked first so that entering BoxOn with nothing open writes nothing and logs no
            // warning.
            if (_activeCallRecords.ContainsKey(button.C9RefNum))
            {
                GenerateCloudDialToneActivityRecord(new CrAction(Cr.Stop, CrEvent.BoxOnRelease), button, peers, deviceFailureFlag);
            }
        }

        public void UpdateActivityRecordOnEnterBoxOn(CdtExtensionAppearanceModel button, List<string> peers, DeviceFailureFlag deviceFailureFlag)
        {
            // A button already in UBusy when BoxOn is entered gets a new record started as
            // Answered.
            if (button.State.IsUBusy)
            {
                GenerateCloudDialToneActivityRecord(new CrAction(Cr.Start, CrEvent.Answered), button, peers, deviceFailureFlag);
            }
        }

        /// <summary>
        /// Maps a transition to the CrAction a caller should write, and writes nothing itself. The
        /// checks run in order and the first match returns, so moving a block changes results. If
        /// nothing matches, the result is None/None/None, which UpdateCloudDialToneActivityRecord
        /// ignores.
        /// </summary>
        public CrAction GetCloudDialToneActivityRecordCrAction(CdtState preTransitionState, CdtState postTransitionState, CdtStatePreconditions preconditions, CloudDialToneStateMachine currentStateMachine, CloudDialToneStateMachine nextStateMachine)
        {
            // This is taken care of for call on hold
            if (currentStateMachine == CloudDialToneStateMachine.Leg2Supervisor)
            {
                // Leg2Supervisor as the current machine always gives None, whatever the states.
                return new CrAction(Cr.None, CrEvent.None, CrUcid.None);
            }

            // A transition within one state machine is checked here first. If none of its branches
            // returns, for example IRing to GRing, the checks below still run.
            if (currentStateMachine == nextStateMachine)
            {
                //Start ar
                if (postTransitionState.IsAllBusy)
                {
                    // Entering AllBusy: the previous state picks whether this is an event on the
                    // open record, a start with a new UCID (from URing, UBusy or AllHeld), or a
                    // start that keeps the UCID (the hold cases).
                    if (preTransitionState.IsAllBusy)
                    {
                        return new CrAction(Cr.Event, CrEvent.Barge, CrUcid.None);
                    }
                    else if (preTransitionState.IsPreRing || preTransitionState.IsIRing)
                    {
                        return new CrAction(Cr.Event, CrEvent.Connect, CrUcid.None);
                    }
                    else if (preTransitionState.IsURing)
                    {
                        return new CrAction(Cr.Start, CrEvent.Answered, CrUcid.Create);
                    }
                    else if (preTransitionState.IsUBusy)
                    {
                        return new CrAction(Cr.Start, CrEvent.Barge, CrUcid.Create);
                    }
                    else if (preTransitionState.IsIHold || preTransitionState.IsAllHold)
                    {
                        return new CrAction(Cr.Start, CrEvent.Hold, CrUcid.None);
                    }
                    else if (preTransitionState.IsAllHeld)
                    {
                        return new CrAction(Cr.Start, CrEvent.Hold, CrUcid.Create);
                    }
                    else if (preTransitionState.IsITransferHold)
                    {
                        // After a transfer hold or a conference hold, Leg1Supervisor starts a Conf
                        // record. Other machines start a TranHold or ConfHold record.
                        if (currentStateMachine == CloudDialToneStateMachine.Leg1Supervisor)
                        {
                            return new CrAction(Cr.Start, CrEvent.Conf, CrUcid.None);
                        }
                        else
                        {
                            return new CrAction(Cr.Start, CrEvent.TranHold, CrUcid.None);
                        }
                    }
                    else if (preTransitionState.IsIConferenceHold)
                    {
                        if (currentStateMachine == CloudDialToneStateMachine.Leg1Supervisor)
                        {
                            return new CrAction(Cr.Start, CrEvent.Conf, CrUcid.None);
                        }
                        else
                        {
                            return new CrAction(Cr.Start, CrEvent.ConfHold, CrUcid.None);
                        }
                    }
                    else
                    {
                        return new CrAction(Cr.Event, CrEvent.Connect, CrUcid.None);
                    }
                }
                //Stop ar (Hold)
                else if (preTransitionState.IsAllBusy)
                {
                    // Leaving AllBusy inside one machine: the hold states keep the UCID, while the
                    // user-side and idle-type states clear it with a user or auto release. Any
                    // other target state falls through to the checks below.
                    if (postTransitionState.IsIHold || postTransitionState.IsAllHold)
                    {
                        return new CrAction(Cr.Stop, CrEvent.Hold, CrUcid.None);
                    }
                    else if (postTransitionState.IsITransferHold)
                    {
                        return new CrAction(Cr.Stop, CrEvent.TranHold, CrUcid.None);
                    }
                    else if (postTransitionState.IsIConferenceHold)
                    {
                        return new CrAction(Cr.Stop, CrEvent.ConfHold, CrUcid.None);
                    }
                    else if (postTransitionState.IsAllHeld || postTransitionState.IsUConferenceHold || postTransitionState.IsUBusy || postTransitionState.IsURing)
                    {
                        return new CrAction(Cr.Stop, CrEvent.UserRelease, CrUcid.Clear);
                    }
                    else if (postTransitionState.IsUTransferHold || postTransitionState.IsInitiated || postTransitionState.IsOffline || postTransitionState.IsIdle)
                    {
                        return new CrAction(Cr.Stop, CrEvent.AutoRelease, CrUcid.Clear);
                    }
                }
                else if (preTransitionState.IsIdle && postTransitionState.IsInitiated)
                {
                    // Idle to Initiated is the only start that comes from a non-busy state in this
                    // block, and it creates a UCID.
                    return new CrAction(Cr.Start, CrEvent.Initiated, CrUcid.Create);
                }
                //Abandon ar or no answer timeout(!gwconnected)
                else if (preTransitionState.IsPreRing || preTransitionState.IsIRing)
                {
                    // A pre-ring that drops to idle is an auto release. Pre-ring or in-ring that
                    // goes to URing, initiated or offline is an incomplete release.
                    if (postTransitionState.IsIdle && preTransitionState.IsPreRing)
                    {
                        return new CrAction(Cr.Stop, CrEvent.AutoRelease, CrUcid.Clear);
                    }
                    else if (postTransitionState.IsURing || postTransitionState.IsInitiated || postTransitionState.IsOffline)
                    {
                        return new CrAction(Cr.Stop, CrEvent.IncompleteRelease, CrUcid.Clear);
                    }
                }
            }

            // These idle and offline checks apply to any pair of machines. Leaving Initiated is an
            // incomplete release.
            if (postTransitionState.IsIdle || postTransitionState.IsOffline)
            {
                if (preTransitionState.IsInitiated)
                {
                    return new CrAction(Cr.Stop, CrEvent.IncompleteRelease, CrUcid.Clear);
                }
                else if (preTransitionState.IsPeerInitiated || preTransitionState.IsURing)
                {
                    // PeerInitiated to idle or offline matches the outer check but returns nothing
                    // here, so it goes on to the later checks.
                    if (preTransitionState.IsURing && postTransitionState.IsIdle && !preconditions.GwConnected)
                    {
                        return new CrAction(Cr.Stop, CrEvent.UserRelease, CrUcid.Clear);
                    }
                }
            }

            // Group ring to URing triggers User release
            if (preTransitionState.IsURing && postTransitionState.IsIdle && !preconditions.GwConnected)
            {
                // Reached by URing to idle without a gateway connection when the branch above did
                // not return, for example when both machines differ.
                return new CrAction(Cr.Stop, CrEvent.UserRelease, CrUcid.Clear);
            }

            //This is for call on hold scenario (leg 1 overrides leg 2) user release
            if (currentStateMachine == CloudDialToneStateMachine.BoxOff && nextStateMachine == CloudDialToneStateMachine.Leg2Supervisor)
            {
                // BoxOff handing over to Leg2Supervisor ends the current record as an auto release
                // but keeps the UCID, whether both states are AllBusy or both are IRing.
                if (preTransitionState.IsAllBusy && postTransitionState.IsAllBusy)
                {
                    return new CrAction(Cr.Stop, CrEvent.AutoRelease, CrUcid.None);
                }
                else if (preTransitionState.IsIRing && postTransitionState.IsIRing)
                {
                    return new CrAction(Cr.Stop, CrEvent.AutoRelease, CrUcid.None);
                }
            }

            // the below are the special SPAC cases
            if (currentStateMachine == CloudDialToneStateMachine.Leg1Supervisor && nextStateMachine == CloudDialToneStateMachine.BoxOff)
            {
                // User release
                if (preTransitionState.IsAllBusy)
                {
                    // From AllBusy, these target states end the call as a user release with the
                    // UCID cleared.
                    if (postTransitionState.IsIdle || postTransitionState.IsAllHeld || postTransitionState.IsPeerInitiated || postTransitionState.IsUBusy || postTransitionState.IsURing)
                    {
                        return new CrAction(Cr.Stop, CrEvent.UserRelease, CrUcid.Clear);
                    }
                }

                // Auto Release
                if (preTransitionState.IsAllBusy && postTransitionState.IsInitiated || postTransitionState.IsOffline)
                {
                    // Because && binds tighter than ||, under this pair of machines any move to
                    // Offline matches here, whatever the previous state, as does AllBusy to
                    // Initiated.
                    return new CrAction(Cr.Stop, CrEvent.AutoRelease, CrUcid.Clear);
                }

                // We send ar stop ucid clear to clear UCID in activity record service
                if (preTransitionState.IsIHold)
                {
                    // No answer timeout
                    if (postTransitionState.IsInitiated || postTransitionState.IsOffline)
                    {
                        // Both Cr and CrEvent are None, so UpdateCloudDialToneActivityRecord would
                        // return at its None check. This result differs from the final default
                        // only in CrUcid.
                        return new CrAction(Cr.None, CrEvent.None, CrUcid.Clear);
                    }
                }

                // Barge Call Ar
                if (preTransitionState.IsAllBusy && postTransitionState.IsAllBusy && preconditions.ConCh)
                {
                    return new CrAction(Cr.Event, CrEvent.Barge, CrUcid.None);
                }

                // AllBusy staying AllBusy turns on ConCh: with it, the record gets a barge event;
                // without it, the record ends as an auto release.
                if (preTransitionState.IsAllBusy && postTransitionState.IsAllBusy && !preconditions.ConCh)
                {
                    return new CrAction(Cr.Stop, CrEvent.AutoRelease, CrUcid.Clear);
                }
            }

            // the below are the leg1 peer cases where a transform event can occur warranting a barge update on ar
            if (currentStateMachine == CloudDialToneStateMachine.Leg1Peer && nextStateMachine == CloudDialToneStateMachine.BoxOff)
            {
                // Same ConCh rule for Leg1Peer. Because the branch below also lists AllBusy,
                // AllBusy to AllBusy without ConCh becomes an auto release.
                if (preTransitionState.IsAllBusy && postTransitionState.IsAllBusy && preconditions.ConCh)
                {
                    return new CrAction(Cr.Event, CrEvent.Barge, CrUcid.None);
                }
                else if (preTransitionState.IsAllBusy && (postTransitionState.IsInitiated || postTransitionState.IsAllBusy || postTransitionState.IsOffline))
                {
                    return new CrAction(Cr.Stop, CrEvent.AutoRelease, CrUcid.Clear);
                }
            }

            // the below are the leg2 peer cases where a transform event can occur warranting a barge update on ar
            if (currentStateMachine == CloudDialToneStateMachine.Leg2Peer && nextStateMachine == CloudDialToneStateMachine.BoxOff)
            {
                // Leg2Peer has no barge case here. AllBusy to AllBusy ends as an auto release, and
                // the ConCh value is not checked.
                if (preTransitionState.IsAllBusy && (postTransitionState.IsInitiated || postTransitionState.IsAllBusy || postTransitionState.IsOffline))
                {
                    return new CrAction(Cr.Stop, CrEvent.AutoRelease, CrUcid.Clear);
                }
            }

            // InCall ring timeout
            if (currentStateMachine == CloudDialToneStateMachine.BoxOff && nextStateMachine == CloudDialToneStateMachine.BoxOff)
            {
                // Ring changes within BoxOff. Into or out of group ring is mostly a barge event.
                // Peer ring to group ring starts a new record, group ring to AllBusy is a connect,
                // and group ring back to peer ring ends the record.
                if (preTransitionState.IsIRing && postTransitionState.IsGRing)
                {
                    return new CrAction(Cr.Event, CrEvent.Barge, CrUcid.None);
                }
                else if (preTransitionState.IsPeerRing && postTransitionState.IsGRing)
                {
                    return new CrAction(Cr.Start, CrEvent.Barge, CrUcid.Create);
                }
                else if (preTransitionState.IsGRing && postTransitionState.IsAllBusy)
                {
                    return new CrAction(Cr.Event, CrEvent.Connect, CrUcid.None);
                }
                else if (preTransitionState.IsGRing && postTransitionState.IsIRing)
                {
                    return new CrAction(Cr.Event, CrEvent.Barge, CrUcid.None);
                }
                else if (preTransitionState.IsGRing && postTransitionState.IsPeerRing)
                {
                    return new CrAction(Cr.Stop, CrEvent.GroupRingRelease, CrUcid.Clear);
                }
                else if (preTransitionState.IsGRing && postTransitionState.IsGRing)
                {
                    // The only action in this method built without a CrUcid argument.
                    return new CrAction(Cr.Event, CrEvent.Barge);
                }
                else if (preTransitionState.IsGRing && postTransitionState.IsInitiated)
                {
                    return new CrAction(Cr.Stop, CrEvent.IncompleteRelease, CrUcid.Clear);
                }
                else if (preTransitionState.IsGRing && postTransitionState.IsOffline)
                {
                    return new CrAction(Cr.Stop, CrEvent.IncompleteRelease, CrUcid.Clear);
                }
            }

            // this is the default peer lost/gain case
            if (preTransitionState.IsAllBusy && postTransitionState.IsAllBusy)
            {
                // AllBusy to AllBusy that no block above claimed is recorded as a barge event.
                return new CrAction(Cr.Event, CrEvent.Barge, CrUcid.None);
            }

            return new CrAction(Cr.None, CrEvent.None, CrUcid.None);
        }

        public string GetTimeStamp()
        {
            // Same source as the timestamp CreateActivityRecord passes to new records and to
            // SetUiCallId.
            return _refreshLoginService.GenerateTimeStampString();
        }

        public void ToggleDeviceStop(ICdtExtensionAppearanceModel button)
        {
            // Does nothing unless the button is the concrete model type and has an open record.
            // The stop reuses the peers stored on that record.
            if (button is CdtExtensionAppearanceModel model && _activeCallRecords.TryGetValue(model.C9RefNum, out var callRecord))
            {
                // Set before the stop is written. ClearUpCallRecord resets it to false once the
                // stop succeeds.
                model.DeviceToggling = true;
                UpdateCloudDialToneActivityRecord(model, new CrAction(Cr.Stop, CrEvent.ToggleDevice, CrUcid.None), callRecord.Peers, button.LastReceivedSo.DeviceFailureFlag);
            }
        }

        public void RotateRecordingFile(ICdtExtensionAppearanceModel button, string fileName)
        {
            if (button is CdtExtensionAppearanceModel model && _activeCallRecords.TryGetValue(model.C9RefNum, out var callRecord))
            {
                // The stop removes the record and clears RecordingFile. The new name is then set,
                // and the start creates a fresh record that picks it up, so these three steps must
                // stay in this order.
                UpdateCloudDialToneActivityRecord(model, new CrAction(Cr.Stop, CrEvent.RecordingFileChange), callRecord.Peers, button.LastReceivedSo.DeviceFailureFlag);
                model.RecordingFile = fileName;
                UpdateCloudDialToneActivityRecord(model, new CrAction(Cr.Start, CrEvent.RecordingFileChange), callRecord.Peers, button.LastReceivedSo.DeviceFailureFlag);
            }
        }

        public void RecordingOnDemandChanged(ICdtExtensionAppearanceModel button, string fileName)
        {
            if (button is CdtExtensionAppearanceModel model && _activeCallRecords.TryGetValue(model.C9RefNum, out var callRecord))
            {
                // A blank or null fileName means recording is turning off. For example, fileName
                // "" makes both the stop and the start carry RecordingStop.
                var crEventRo = !string.IsNullOrWhiteSpace(fileName) ? CrEvent.RecordingStart : CrEvent.RecordingStop;
                // Emptied before the stop is written, so the stop goes out with the button's
                // RecordingFile empty. The new name is put in place only for the following start.
                model.RecordingFile = string.Empty;
                UpdateCloudDialToneActivityRecord(model, new CrAction(Cr.Stop, crEventRo, CrUcid.None), callRecord.Peers, button.LastReceivedSo.DeviceFailureFlag);
                model.RecordingFile = fileName;
                UpdateCloudDialToneActivityRecord(model, new CrAction(Cr.Start, crEventRo, CrUcid.None), callRecord.Peers, button.LastReceivedSo.DeviceFailureFlag);
            }
        }

        /// <summary>
        /// Builds a record from the current session, build version and timestamp, and registers it
        /// under the button's C9RefNum. Callers check for an existing key first, because
        /// Dictionary.Add throws on a duplicate.
        /// </summary>
        private CloudDialToneCallRecord CreateActivityRecord(CdtExtensionAppearanceModel button, List<string> peers, DeviceFailureFlag deviceFailureFlag)
        {
            var sessionId = _userInfoCacheService.Value.SessionId;
            var assemblyVersion = _assemblyService.GetAssemblyVersion();
            var timeStamp = _refreshLoginService.GenerateTimeStampString();

            var callRecord = new CloudDialToneCallRecord(button.ActivityRecordUniqueIdentifier, sessionId, peers, button, button.IsRecordingOn, assemblyVersion, timeStamp, deviceFailureFlag);
            _activeCallRecords.Add(button.C9RefNum, callRecord);

            // The gateway gets the same identifier and timestamp as the new record.
            _gatewayService.SetUiCallId(button.C9RefNum, button.ActivityRecordUniqueIdentifier, timeStamp);

            return callRecord;
        }

        private void UpdateActivityRecord(CdtExtensionAppearanceModel button, List<string> peers, CloudDialToneCallRecord callRecord, DeviceFailureFlag deviceFailureFlag)
        {
            // Refreshes peers, button details and the device failure flag on the open record
            // before an event or stop is written.
            callRecord.UpdateCallRecord(peers, button, deviceFailureFlag);
        }

        /// <summary>
        /// Returns true when a record was written, or when a barge was deliberately skipped.
        /// Returns false, with a warning, when the action does not fit the open-record state.
        /// UpdateCloudDialToneActivityRecord uses the result to decide whether to follow a start
        /// with a connect.
        /// </summary>
        private bool GenerateCloudDialToneActivityRecord(CrAction crAction, CdtExtensionAppearanceModel button, List<string> peers, DeviceFailureFlag deviceFailureFlag)
        {
            CloudDialToneCallRecord callRecord;

            if (crAction.Cr.IsStart)
            {
                // Generate a new one.
                if (_activeCallRecords.ContainsKey(button.C9RefNum))
                {
                    // At most one open record per button: a second start is refused and writes
                    // nothing.
                    _logService.Warn($"Cloud Dial Tone AR: Failed to create start AR due to ongoing call. c9refNum={button.C9RefNum} file={button.RecordingFile}");
                    return false;
                }

                callRecord = CreateActivityRecord(button, peers, deviceFailureFlag);
            }
            // Update on existed record.
            else if (crAction.Cr.IsEvent)
            {
                if (_activeCallRecords.TryGetValue(button.C9RefNum, out callRecord))
                {
                    // The record is refreshed even when the barge below is skipped, so the stored
                    // peers still follow the latest values.
                    UpdateActivityRecord(button, peers, callRecord, deviceFailureFlag);

                    // We should not generate activity record on barge event due to peers are swapped but extension number is same
                    if (crAction.CrEvent.IsBarge && callRecord.AreSamePeers())
                    {
                        return true;
                    }
                }
                else
                {
                    _logService.Warn($"Cloud Dial Tone AR: Could not allocate existing AR for update. c9refNum={button.C9RefNum} file={button.RecordingFile}");
                    return false;
                }
            }
            // Stop a current one.
            else if (crAction.Cr.IsStop)
            {
                // A stop updates the record first, so the final note carries the latest peers and
                // device flag.
                if (_activeCallRecords.TryGetValue(button.C9RefNum, out callRecord))
                {
                    UpdateActivityRecord(button, peers, callRecord, deviceFailureFlag);
                }
                else
                {
                    _logService.Warn($"Cloud Dial Tone AR: Stop Called, with no start Record. c9refNum={button.C9RefNum} file={button.RecordingFile} CrEvent={crAction.CrEvent} UcId={crAction.CrUcid}");
                    return false;
                }
            }
            else
            {
                // Reached when Cr is none of start, event or stop, such as None.
                _logService.Warn($"Cloud Dial Tone AR: Invalid Cr type. Cr={crAction.Cr} c9refNum={button.C9RefNum}");
                return false;
            }

            // Written for every start, event and stop that gets this far. Only a barge with the
            // same peers returns before this point.
            InsertActivityRecord(callRecord, crAction);

            // Clear up
            if (crAction.Cr.IsStop)
            {
                // Must come after the insert, because the insert reads the record that this
                // removes.
                ClearUpCallRecord(button);
            }

            return true;
        }

        private void UpdateDbActivityRecord(string c9Ref, List<CdtFarEndUserInformation> endUsers, string notes, string buttonLabel)
        {
            // The note gets local time, server time and round-trip values at the moment it is
            // written, which can differ from the record's own timestamp.
            var curTime = _refreshLoginService.LocalTimeEpochMs;

            var userInfo = _userInfoCacheService.Value;
            _dbActivityRecordStringService.Add(userInfo.UserName, //// Use username
                CallRecordType.CloudDialTone, // CallRecordType.CloudDialTone
                "crCDT",
                "c9client",
                notes + $",tsnow={curTime},tsserver={_refreshLoginService.ServerTimeEpochMs},tsrtt={_refreshLoginService.ServerRoundtripMs}",
                c9Ref,
                endUsers,
                string.Empty,
                buttonLabel);
        }

        /// <summary>
        /// Returns null, after logging a warning, when the key has no open record. OnLogOff checks
        /// for null.
        /// </summary>
        private CloudDialToneCallRecord TryAndGetCallRecord(string c9RefNum)
        {
            if (_activeCallRecords.TryGetValue(c9RefNum, out var callRecord))
            {
                return callRecord;
            }

            _logService.Warn($"Cloud Dial Tone AR: Can't find Call Record. c9RefNum={c9RefNum}");
            return null;
        }

        private void ClearUpCallRecord(CdtExtensionAppearanceModel button)
        {
            // Removing the key lets the next start for this button succeed. The two button flags
            // are reset so they do not carry over into the next record.
            _activeCallRecords.Remove(button.C9RefNum);
            button.RecordingFile = string.Empty;
            button.DeviceToggling = false;
        }

        public void SetLineAppearanceGatewayUcId(ICdtExtensionAppearanceModel button)
        {
            // Format "N" gives the GUID as 32 hex digits with no hyphens. CreateActivityRecord
            // later copies this value into the record.
            var ucId = _dbActivityRecordStringService.GetGuid().ToString("N");
            button.ActivityRecordUniqueIdentifier = ucId;
            // Sent with an empty timestamp. CreateActivityRecord sends the identifier again with
            // the record's timestamp.
            _gatewayService.SetUiCallId(button.C9RefNum, ucId, string.Empty);
        }

        /// <summary>
        /// Returns null when no record is open, so callers must handle null instead of awaiting.
        /// Otherwise the task completes once every open record has been stopped on the gateway
        /// queue.
        /// </summary>
        public TaskCompletionSource<object> OnLogOff()
        {
            if (_activeCallRecords == null || _activeCallRecords.Count == 0)
            {
                return null;
            }

            // The keys are copied because the loop removes entries, and changing a Dictionary
            // while enumerating its Keys throws.
            var activeCdtCallKeys = _activeCallRecords.Keys.ToList();
            var tcs = new TaskCompletionSource<object>();

            _gatewayService?.RunOnGatewayQueue(gateway =>
            {
                foreach (var activeRecordKey in activeCdtCallKeys)
                {
                    // A key may already be gone by the time the queued work runs. In that case it
                    // is skipped with a warning.
                    var activeCallRecord = TryAndGetCallRecord(activeRecordKey);
                    if (activeCallRecord != null)
                    {
                        // Each open record is closed as a user release with the UCID left alone.
                        // Only the dictionary entry is removed: ClearUpCallRecord is not called,
                        // so the button's RecordingFile and DeviceToggling keep their values.
                        var crAction = new CrAction(Cr.Stop, CrEvent.UserRelease, CrUcid.None);
                        InsertActivityRecord(activeCallRecord, crAction);

                        //// Clean up activity record
                        _activeCallRecords.Remove(activeRecordKey);
                    }
                }

                // Signalled only after all snapshot keys are handled, so awaiting it means every
                // stop note has been handed to the store.
                tcs.SetResult(null);
            });

            return tcs;
        }

        /// <summary>
        /// Builds one note from the action and the record's current values, then passes it on for
        /// storage. Fields are comma-terminated key=value pairs, with the record's own string
        /// appended last.
        /// </summary>
        private void InsertActivityRecord(CloudDialToneCallRecord callRecord, CrAction crAction)
        {
            var extVal = $"cr=" + crAction.Cr.GetCdtCallRecordString() + ",";
            // A null event string becomes empty, so the note still has a crEvent= field.
            var extVal1 = $"crEvent=" + (crAction.CrEvent.GetCdtCallRecordEventString() ?? string.Empty) + ",";
            var toUsers = callRecord.ToUsers();
            var recordingFilename = callRecord.GetRecordingFileName();
            var extVal2 = $"iface={callRecord.AudioDeviceTarget.ToiFace()},";
            // Multiple far ends are joined with ';'. For example, numbers 100 and 200 give
            // connectedNumbers=100;200. Contact names are listed in the same order.
            var connectedNumbers = string.Join(";", callRecord.FarEndInformation.Select(x => x.ConnectedNumber));
            var farEndContactName = string.Join(";", callRecord.FarEndInformation.Select(x => x.ContactName));
            var extVal3 =
                $"connectedNumbers={connectedNumbers},farEndContactName={farEndContactName},myNumber={callRecord.ExtensionNumber},ExtLine={callRecord.InstanceId},";

            // Written as true only when the failure flag matches the record's audio device target.
            var failureLabel = callRecord.DeviceFailureFlag.MatchesDevice(callRecord.AudioDeviceTarget) ? "true" : "false";

            var extVal4 = $"audioDeviceFailure={failureLabel},";

            var notes =
                $"{extVal}{extVal1}{recordingFilename}{extVal2}{toUsers}{extVal3}{extVal4}{callRecord}";
            // Uses the record's own C9Ref, far-end list and button label. OnLogOff relies on this,
            // since it has no button to pass.
            UpdateDbActivityRecord(callRecord.C9Ref, callRecord.FarEndInformation, notes, callRecord.ButtonLabel);
        }
    }
}
