/*
 * Keeps at most one open cloud dial tone call record per button reference number and turns button
 * state changes into start, event and stop activity-record lines. The public update methods map a
 * previous and new state, or an explicit action, to a CrAction.
 * GenerateCloudDialToneActivityRecord then opens, updates or closes the entry in the shared
 * _activeCallRecords dictionary, and InsertActivityRecord formats the notes and hands them to the
 * activity record string service. GetCloudDialToneActivityRecordCrAction is a separate mapping
 * from a state transition and state machine pair to an action, and touches no stored record. A
 * Start must come before any Event or Stop for the same reference number, and a Stop removes the
 * entry so that a later Start can open a fresh record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.ActivityRecord;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using C9Logging.Contracts;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Gateway.Models;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Models;
using C9StateMachine;
using MineTra.Components.Gateway;
using QuabeVia.Components.ApiAnalytics;

namespace C9CallTypes.CloudDialTone.ActivityRecord
{
    /// <summary>
    /// Every public method works on the record keyed by the button's C9RefNum, so one button has at
    /// most one open record at a time and two buttons never share one.
    /// </summary>
    public class CloudDialToneActivityRecordService : ICloudDialToneActivityRecordService
    {
        private readonly ILogService _logService;
        /// <summary>
        /// Receives the finished notes strings written by UpdateDbActivityRecord, and also supplies
        /// the GUID used as a call's unique identifier.
        /// </summary>
        private readonly IActivityRecordStringService _dbActivityRecordStringService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IGatewayService _gatewayService;
        /// <summary>
        /// Source of timestamps: the string stamped on new records, plus the local, server and
        /// round-trip epoch values appended to every notes string.
        /// </summary>
        private readonly IRefreshLoginService _refreshLoginService;
        private readonly IAssemblyService _assemblyService;
        private readonly IConnectionStore _connectionStore;
        /// <summary>
        /// Open call records keyed by button C9RefNum. Only CreateActivityRecord adds entries. They
        /// are removed on a Stop, by ToggleBoxOnDevice, or at log-off. An entry's presence lets
        /// Event and Stop actions find a record and blocks a second Start.
        /// </summary>
        private readonly Dictionary<string, CloudDialToneCallRecord> _activeCallRecords = new Dictionary<string, CloudDialToneCallRecord>();

        public CloudDialToneActivityRecordService(ILogService logService, IActivityRecordStringService dbActivityRecordStringService,
            IGatewayService gatewayService, IRefreshLoginService refreshLoginService, IUserInfoCacheService userInfoCacheService, IAssemblyService assemblyService, IConnectionStore connectionStore)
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
        /// Applies an explicit action to the button. The open record's recording file is refreshed
        /// from the button on every call, even when the action is None and nothing is written, so
        /// later lines report the current file.
        /// </summary>
        public void UpdateCloudDialToneActivityRecord(ICdtExtensionAppearanceModel button, CrAction crAction, List<string> peers,
            DeviceFailureFlag deviceFailureFlag, SocketObjectRecorder socketObjectRecorder = null)
        {
            if (_activeCallRecords.TryGetValue(button.C9RefNum, out var callRecord))
            {
                callRecord.UpdateRecordingFile(button);
            }

            // Both parts None means the caller's transition needs no line; returning here avoids
            // the "Invalid Cr type" warning that GenerateCloudDialToneActivityRecord would log. A
            // None Cr with a non-None event still goes through and is rejected there.
            if (crAction.Cr.IsNone && crAction.CrEvent.IsNone)  // no ar action
                return;

            GenerateCloudDialToneActivityRecord(crAction, button, peers, deviceFailureFlag, socketObjectRecorder);
        }

        /// <summary>
        /// Translates a box-on button's move from previousState to button.State into record
        /// actions. The if-blocks inside each branch test different new states. The two checks
        /// after the chain close the record when a busy state falls to ringing, idle, offline or
        /// initiated. Where the button's audio device no longer matches the open record's device,
        /// the record is closed and reopened through ToggleBoxOnDevice instead of getting an event.
        /// </summary>
        public void UpdateBoxOnActivityRecord(ICdtExtensionAppearanceModel button, CdtState previousState, List<string> peers,
            DeviceFailureFlag deviceFailureFlag, SocketObjectRecorder socketObjectRecorder = null)
        {
            // From Active, entering a busy state opens a record: IBusy as an Initiated start,
            // UBusy as an Answered start, and AllBusy as Initiated followed by a Ptt3 event.
            if (previousState.IsActive)
            {
                if (button.State.IsIBusy)
                {
                    GenerateCloudDialToneActivityRecord(new CrAction(Cr.Start, CrEvent.Initiated, CrUcid.None), button, peers, deviceFailureFlag,
                        socketObjectRecorder);
                }

                if (button.State.IsUBusy)
                {
                    GenerateCloudDialToneActivityRecord(new CrAction(Cr.Start, CrEvent.Answered, CrUcid.None), button, peers, deviceFailureFlag,
                        socketObjectRecorder);
                }

                if (button.State.IsAllBusy)
                {
                    GenerateCloudDialToneActivityRecord(new CrAction(Cr.Start, CrEvent.Initiated, CrUcid.None), button, peers, deviceFailureFlag,
                        socketObjectRecorder);
                    // Runs after the Start above, so the Event finds the record created a moment
                    // earlier; with the order swapped, the Event would log "Could not allocate
                    // existing AR" and the Ptt3 line would be lost.
                    GenerateCloudDialToneActivityRecord(new CrAction(Cr.Event, CrEvent.Ptt3, CrUcid.None), button, peers, deviceFailureFlag,
                        socketObjectRecorder);
                }
            }
            else if (previousState.IsIBusy)
            {
                // Returning from IBusy to Active closes the record as a user release.
                if (button.State.IsActive)
                {
                    GenerateCloudDialToneActivityRecord(new CrAction(Cr.Stop, CrEvent.UserRelease, CrUcid.None), button, peers, deviceFailureFlag,
                        socketObjectRecorder);
                }

                if (button.State.IsIBusy)
                {
                    // Staying in IBusy: a changed audio device ends the record and opens a new
                    // one. Otherwise a Barge event is written, which
                    // GenerateCloudDialToneActivityRecord suppresses when
                    // callRecord.AreSamePeers() is true.
                    var callRecord = TryAndGetCallRecord(button.C9RefNum);
                    // A null record, already logged by TryAndGetCallRecord, falls to the Barge
                    // branch. That Event then finds no record, logs its own warning and writes
                    // nothing.
                    if (callRecord != null && button.AudioDeviceType != callRecord.AudioDeviceTarget)
                    {
                        ToggleBoxOnDevice(callRecord, button, peers, deviceFailureFlag, socketObjectRecorder);
                    }
                    else
                    {
                        GenerateCloudDialToneActivityRecord(new CrAction(Cr.Event, CrEvent.Barge, CrUcid.None), button, peers, deviceFailureFlag,
                            socketObjectRecorder);
                    }
                }

                if (button.State.IsAllBusy)
                {
                    GenerateCloudDialToneActivityRecord(new CrAction(Cr.Event, CrEvent.Ptt3, CrUcid.None), button, peers, deviceFailureFlag,
                        socketObjectRecorder);
                }

                // A UBusy state closes the record only on the Normal state machine. In any other
                // state machine this change from IBusy writes nothing.
                if (button.State.IsUBusy && button.StateMachine == CloudDialToneStateMachine.Normal)
                {
                    GenerateCloudDialToneActivityRecord(new CrAction(Cr.Stop, CrEvent.UserRelease, CrUcid.None), button, peers, deviceFailureFlag,
                        socketObjectRecorder);
                }
            }
            else if (previousState.IsUBusy)
            {
                // Moving from UBusy back to Active is recorded as an automatic release, whereas
                // leaving IBusy or AllBusy for Active is a user release.
                if (button.State.IsActive)
                {
                    GenerateCloudDialToneActivityRecord(new CrAction(Cr.Stop, CrEvent.AutoRelease, CrUcid.None), button, peers, deviceFailureFlag,
                        socketObjectRecorder);
                }

                if (button.State.IsAllBusy)
                {
                    // Same device check as the IBusy case; with the device unchanged, moving from
                    // UBusy to AllBusy is written as a Ptt3 event.
                    var callRecord = TryAndGetCallRecord(button.C9RefNum);
                    if (callRecord != null && button.AudioDeviceType != callRecord.AudioDeviceTarget)
                    {
                        ToggleBoxOnDevice(callRecord, button, peers, deviceFailureFlag, socketObjectRecorder);
                    }
                    else
                    {
                        GenerateCloudDialToneActivityRecord(new CrAction(Cr.Event, CrEvent.Ptt3, CrUcid.None), button, peers, deviceFailureFlag,
                            socketObjectRecorder);
                    }
                }

                if (button.State.IsUBusy)
                {
                    // In box-on, moving to UBusy keeps the call open. In any other state
                    // machine it counts as the user leaving.
                    if (button.StateMachine == CloudDialToneStateMachine.BoxOn)
                    {
                        var callRecord = TryAndGetCallRecord(button.C9RefNum);
                        if (callRecord != null && button.AudioDeviceType != callRecord.AudioDeviceTarget)
                        {
                            ToggleBoxOnDevice(callRecord, button, peers, deviceFailureFlag, socketObjectRecorder);
                        }
                        else
                        {
                            GenerateCloudDialToneActivityRecord(new CrAction(Cr.Event, CrEvent.Barge, CrUcid.None), button, peers, deviceFailureFlag,
                            socketObjectRecorder);
                        }
                    }
                    else
                    {
                        GenerateCloudDialToneActivityRecord(new CrAction(Cr.Stop, CrEvent.UserRelease, CrUcid.None), button, peers, deviceFailureFlag,
                            socketObjectRecorder);
                    }
                }
            }
            else if (previousState.IsAllBusy)
            {
                // The Ptt value written when leaving AllBusy depends on the new state: Ptt1 for
                // IBusy and, on box-on, Ptt2 for UBusy; moves into AllBusy elsewhere write Ptt3.
                if (button.State.IsIBusy)
                {
                    GenerateCloudDialToneActivityRecord(new CrAction(Cr.Event, CrEvent.Ptt1, CrUcid.None), button, peers, deviceFailureFlag,
                        socketObjectRecorder);
                }

                if (button.State.IsUBusy)
                {
                    if (button.StateMachine == CloudDialToneStateMachine.BoxOn)
                    {
                        var callRecord = TryAndGetCallRecord(button.C9RefNum);
                        if (callRecord != null && button.AudioDeviceType != callRecord.AudioDeviceTarget)
                        {
                            ToggleBoxOnDevice(callRecord, button, peers, deviceFailureFlag, socketObjectRecorder);
                        }
                        else
                        {
                            GenerateCloudDialToneActivityRecord(new CrAction(Cr.Event, CrEvent.Ptt2, CrUcid.None), button, peers, deviceFailureFlag,
                                     socketObjectRecorder);
                        }
                    }
                    else
                    {
                        GenerateCloudDialToneActivityRecord(new CrAction(Cr.Stop, CrEvent.UserRelease, CrUcid.None), button, peers, deviceFailureFlag,
                            socketObjectRecorder);
                    }
                }

                if (button.State.IsAllBusy)
                {
                    // AllBusy to AllBusy: a device change reopens the record, otherwise a Barge
                    // event is written, subject to the same-peers suppression.
                    var callRecord = TryAndGetCallRecord(button.C9RefNum);
                    if (callRecord != null && button.AudioDeviceType != callRecord.AudioDeviceTarget)
                    {
                        ToggleBoxOnDevice(callRecord, button, peers, deviceFailureFlag, socketObjectRecorder);
                    }
                    else
                    {
                        GenerateCloudDialToneActivityRecord(new CrAction(Cr.Event, CrEvent.Barge, CrUcid.None), button, peers, deviceFailureFlag,
                            socketObjectRecorder);
                    }
                }

                if (button.State.IsActive)
                {
                    // Leaving AllBusy for Active closes the record as a user release.
                    GenerateCloudDialToneActivityRecord(new CrAction(Cr.Stop, CrEvent.UserRelease, CrUcid.None), button, peers, deviceFailureFlag,
                        socketObjectRecorder);
                }
            }

            // Runs after the if/else chain for any of the three busy previous states: a move to
            // URing closes the record as a user release. If no record is open by then, this Stop
            // logs a warning and writes nothing.
            if ((previousState.IsAllBusy || previousState.IsUBusy || previousState.IsIBusy) && button.State.IsURing)
            {
                GenerateCloudDialToneActivityRecord(new CrAction(Cr.Stop, CrEvent.UserRelease, CrUcid.None), button, peers, deviceFailureFlag,
                    socketObjectRecorder);
            }

            // Falling from any busy state to offline, idle, initiated or peer-initiated closes the
            // record as an automatic release.
            if ((previousState.IsAllBusy || previousState.IsUBusy || previousState.IsIBusy) && (button.State.IsOffline || button.State.IsIdle || button.State.IsInitiated || button.State.IsPeerInitiated))
            {
                GenerateCloudDialToneActivityRecord(new CrAction(Cr.Stop, CrEvent.AutoRelease, CrUcid.None), button, peers, deviceFailureFlag,
                    socketObjectRecorder);
            }
        }

        /// <summary>
        /// Handles unsupervised transitions, where cdtStateChange.State is the new state. Only a
        /// move into AllBusy or a move out of AllBusy writes anything; every other pair returns
        /// without a line.
        /// </summary>
        public void UpdateUnsupervisedActivityRecord(ICdtExtensionAppearanceModel button, CdtState previousState, CdtStateChange cdtStateChange, List<string> peers,
            IList<CdtFarEndUserInformation> previousFarEnds, IList<CdtFarEndUserInformation> currentFarEnds, bool isEntering,
            DeviceFailureFlag deviceFailureFlag, SocketObjectRecorder socketObjectRecorder = null)
        {
            // All Active
            if (cdtStateChange.State.IsAllBusy)
            {
                // AllBusy to AllBusy: the far-end lists decide the event. The "left" test runs
                // first, so previous {A, B} and current {A, C} gives ConfFarEndUpdate even though
                // C joined. Only a pure addition, such as {A} to {A, C}, gives AddConfLeg, and
                // equal sets give Barge.
                if (previousState.IsAllBusy)
                {
                    // We cannot just use SequentialEqual, because the far end numbers/names might not be in the same sequence
                    if ((previousFarEnds.Count > currentFarEnds.Count) || previousFarEnds.Any(u => !currentFarEnds.Contains(u)))
                    {
                        // Far end left conference
                        GenerateCloudDialToneActivityRecord(new CrAction(Cr.Event, CrEvent.ConfFarEndUpdate, CrUcid.None), button, peers, deviceFailureFlag,
                            socketObjectRecorder);
                    }
                    else if ((previousFarEnds.Count < currentFarEnds.Count) || currentFarEnds.Any(u => !previousFarEnds.Contains(u)))
                    {
                        // Far end joined conference
                        GenerateCloudDialToneActivityRecord(new CrAction(Cr.Event, CrEvent.AddConfLeg, CrUcid.None), button, peers, deviceFailureFlag,
                            socketObjectRecorder);
                    }
                    else
                    {
                        // Barge In
                        GenerateCloudDialToneActivityRecord(new CrAction(Cr.Event, CrEvent.Barge, CrUcid.None), button, peers, deviceFailureFlag,
                            socketObjectRecorder);
                    }
                }
                else if (previousState.IsIConferenceHold)
                {
                    // Entering AllBusy from a held conference opens a Conf record, from plain hold
                    // a Hold record, and from anything else a Barge record. All are Starts, so
                    // they write nothing if the button already has an open record.
                    GenerateCloudDialToneActivityRecord(new CrAction(Cr.Start, CrEvent.Conf, CrUcid.None), button, peers, deviceFailureFlag,
                        socketObjectRecorder);
                }
                else if (previousState.IsIHold)
                {
                    GenerateCloudDialToneActivityRecord(new CrAction(Cr.Start, CrEvent.Hold, CrUcid.None), button, peers, deviceFailureFlag,
                        socketObjectRecorder);
                }
                else
                {
                    GenerateCloudDialToneActivityRecord(new CrAction(Cr.Start, CrEvent.Barge, CrUcid.None), button, peers, deviceFailureFlag,
                        socketObjectRecorder);
                }

                // Returning here keeps the move-out-of-AllBusy checks below from also running when
                // both states are AllBusy.
                return;
            }

            // The new state is not AllBusy, so the record is closed with an event chosen by where
            // the call went. New states not listed leave the record open.
            if (previousState.IsAllBusy)
            {
                if (cdtStateChange.State.IsIConferenceHold)
                {
                    // Dropped to local hold while conference
                    GenerateCloudDialToneActivityRecord(new CrAction(Cr.Stop, CrEvent.ConfHold, CrUcid.None), button, peers, deviceFailureFlag,
                        socketObjectRecorder);
                }
                else if (cdtStateChange.State.IsIHold)
                {
                    // Going into Hold
                    GenerateCloudDialToneActivityRecord(new CrAction(Cr.Stop, CrEvent.Hold, CrUcid.None), button, peers, deviceFailureFlag,
                        socketObjectRecorder);
                }
                else if (cdtStateChange.State.IsOffline || cdtStateChange.State.IsInitiated)
                {
                    // This normally shouldn't happen as the remaining users will not be removed yet.
                    // But it can happen when cmgw didn't tell us someone has left conference.
                    GenerateCloudDialToneActivityRecord(new CrAction(Cr.Stop, CrEvent.AutoRelease, CrUcid.None), button, peers, deviceFailureFlag,
                        socketObjectRecorder);
                }
                else if (cdtStateChange.State.IsURing
                         || cdtStateChange.State.IsPeerInitiated
                         || cdtStateChange.State.IsUBusy
                         || cdtStateChange.State.IsIdle
                         || cdtStateChange.State.IsAllHeld
                         || cdtStateChange.State.IsUConferenceHold)
                {
                    // Going into a new state
                    GenerateCloudDialToneActivityRecord(new CrAction(Cr.Stop, CrEvent.UserRelease, CrUcid.None), button, peers, deviceFailureFlag,
                        socketObjectRecorder);
                }

                return;
            }
        }

        /// <summary>
        /// Closes the button's open record with BoxOnRelease on entering box-on. The ContainsKey
        /// guard keeps a button with no record from logging a Stop warning.
        /// </summary>
        public void StopCdtCallRecordOnEnterBoxOn(ICdtExtensionAppearanceModel button, List<string> peers, DeviceFailureFlag deviceFailureFlag,
            SocketObjectRecorder socketObjectRecorder = null)
        {
            if (_activeCallRecords.ContainsKey(button.C9RefNum))
            {
                GenerateCloudDialToneActivityRecord(new CrAction(Cr.Stop, CrEvent.BoxOnRelease, CrUcid.None), button, peers, deviceFailureFlag,
                    socketObjectRecorder);
            }
        }

        /// <summary>
        /// Opens an Answered record only if the button is already UBusy on entering box-on; any
        /// other state writes nothing here.
        /// </summary>
        public void UpdateActivityRecordOnEnterBoxOn(ICdtExtensionAppearanceModel button, List<string> peers, DeviceFailureFlag deviceFailureFlag,
            SocketObjectRecorder socketObjectRecorder = null)
        {
            if (button.State.IsUBusy)
            {
                GenerateCloudDialToneActivityRecord(new CrAction(Cr.Start, CrEvent.Answered, CrUcid.None), button, peers, deviceFailureFlag,
                    socketObjectRecorder);
            }
        }

        /// <summary>
        /// Maps a transition to the action the caller should apply. Checks run top to bottom and
        /// the first match returns, so moving a block changes results. CrUcid is Create on starts
        /// such as a new outgoing call, Clear on most stops, and None otherwise. For example,
        /// Normal to Normal with URing to AllBusy returns Start/Answered/Create.
        /// </summary>
        public CrAction GetCloudDialToneActivityRecordCrAction(
            CdtState preTransitionState,
            CdtState postTransitionState,
            CdtStatePreconditions preconditions,
            CloudDialToneStateMachine currentStateMachine,
            CloudDialToneStateMachine nextStateMachine)
        {
            // Do nothing if current user device state machine is 'Leg2Supervisor'
            if (currentStateMachine == CloudDialToneStateMachine.Leg2Supervisor)
                return new CrAction(Cr.None, CrEvent.None, CrUcid.None);

            // We are interested in either events on the current state machine or transitions between two state machines
            if (currentStateMachine == nextStateMachine)
            {
                // CDT protocol activity

                if (postTransitionState.IsAllBusy)
                {
                    // Conference connected, or barge-in or conference joining swarm
                    if (preTransitionState.IsAllBusy)
                        return new CrAction(Cr.Event, CrEvent.Barge, CrUcid.None);

                    // Outgoing or incoming call connected
                    if (preTransitionState.IsPreRing || preTransitionState.IsIRing)
                        return new CrAction(Cr.Event, CrEvent.Connect, CrUcid.None);

                    // Call accepted by local swarm member
                    if (preTransitionState.IsURing)
                        return new CrAction(Cr.Start, CrEvent.Answered, CrUcid.Create);

                    // Call transferred by another local user but still connected
                    if (preTransitionState.IsUBusy)
                        return new CrAction(Cr.Start, CrEvent.Barge, CrUcid.Create);

                    // User acceptance of held call
                    if (preTransitionState.IsIHold || preTransitionState.IsAllHold)
                        return new CrAction(Cr.Start, CrEvent.Hold, CrUcid.None);

                    // Call transferred and put on hold by another local swarm member
                    if (preTransitionState.IsAllHeld)
                        return new CrAction(Cr.Start, CrEvent.Hold, CrUcid.Create);

                    // Local barge-in connected - exited conference hold or transfer hold
                    if (preTransitionState.IsITransferHold)
                    {
                        //  Lost Hold status + Add Conf CR + TranHold
                        if (currentStateMachine == CloudDialToneStateMachine.Leg1Supervisor)
                            return new CrAction(Cr.Start, CrEvent.Conf, CrUcid.None);
                        // Leaving transfer hold or conference hold starts a Conf record on the
                        // Leg1Supervisor machine. On other machines it starts TranHold or ConfHold.
                        return new CrAction(Cr.Start, CrEvent.TranHold, CrUcid.None);
                    }
                    if (preTransitionState.IsIConferenceHold)
                    {
                        //  Lost Hold status + Add Conf CR + ConfHold
                        if (currentStateMachine == CloudDialToneStateMachine.Leg1Supervisor)
                            return new CrAction(Cr.Start, CrEvent.Conf, CrUcid.None);
                        return new CrAction(Cr.Start, CrEvent.ConfHold, CrUcid.None);
                    }
                    // Anything else
                    return new CrAction(Cr.Event, CrEvent.Connect, CrUcid.None);
                }
                else if (preTransitionState.IsAllBusy)
                {
                    // Local user/swarm call going to different states

                    // Local hold
                    if (postTransitionState.IsIHold || postTransitionState.IsAllHold)
                        return new CrAction(Cr.Stop, CrEvent.Hold, CrUcid.None);

                    // Local transfer hold
                    if (postTransitionState.IsITransferHold)
                        return new CrAction(Cr.Stop, CrEvent.TranHold, CrUcid.None);

                    // Local conference hold
                    if (postTransitionState.IsIConferenceHold)
                        return new CrAction(Cr.Stop, CrEvent.ConfHold, CrUcid.None);

                    // Call removed and remains on another local user or remote party
                    if (postTransitionState.IsAllHeld || postTransitionState.IsUConferenceHold || postTransitionState.IsUBusy ||
                        postTransitionState.IsURing)
                    {
                        // The call is still up with another local user or the far party, so the
                        // close is a user release and the ucid is cleared.
                        return new CrAction(Cr.Stop, CrEvent.UserRelease, CrUcid.Clear);
                    }

                    // No user or remote party
                    if (postTransitionState.IsUTransferHold || postTransitionState.IsInitiated || postTransitionState.IsOffline ||
                        postTransitionState.IsIdle)
                    {
                        // No user or remote party is left on the call, so the close is automatic.
                        return new CrAction(Cr.Stop, CrEvent.AutoRelease, CrUcid.Clear);
                    }
                }
                else if (preTransitionState.IsIdle && postTransitionState.IsInitiated)
                {
                    // New outgoing call
                    return new CrAction(Cr.Start, CrEvent.Initiated, CrUcid.Create);
                }
                else if (preTransitionState.IsPreRing || preTransitionState.IsIRing)
                {
                    // Ringing but dropped before connection
                    if (postTransitionState.IsIdle && preTransitionState.IsPreRing)
                    {
                        // Outgoing?? call dropped when remote party has hung up
                        return new CrAction(Cr.Stop, CrEvent.AutoRelease, CrUcid.Clear);
                    }
                    // PreRing or IRing to URing, Initiated or Offline closes as an incomplete
                    // release. IRing to Idle matches neither test and falls through to the checks
                    // below.
                    if (postTransitionState.IsURing || postTransitionState.IsInitiated || postTransitionState.IsOffline)
                    {
                        // Removed via 3rd party - MCS session manual change
                        return new CrAction(Cr.Stop, CrEvent.IncompleteRelease, CrUcid.Clear);
                    }
                }
            }

            // Remaining swarm activity (outside of 'current' and 'target' state machines)

            if (postTransitionState.IsIdle || postTransitionState.IsOffline)
            {
                // Reached by any machine pair, including same-machine pairs not matched above.
                if (preTransitionState.IsInitiated)
                {
                    // Cancel a call after the remote party rejects the call
                    return new CrAction(Cr.Stop, CrEvent.IncompleteRelease, CrUcid.Clear);
                }
                // For PeerInitiated nothing is returned here. Only URing to Idle with the gateway
                // not connected gives a user release, and the check that follows returns the same
                // action.
                if (preTransitionState.IsPeerInitiated || preTransitionState.IsURing)
                {
                    // Removed by local user before being connected - single swarm member?
                    if (preTransitionState.IsURing && postTransitionState.IsIdle && !preconditions.GwConnected)
                        return new CrAction(Cr.Stop, CrEvent.UserRelease, CrUcid.Clear);
                }
            }

            // Remaining swarm activity (outside of 'current' and 'target' state machines)
            if (preTransitionState.IsURing && postTransitionState.IsIdle && !preconditions.GwConnected)
            {
                // Ringing User state (accepted when single instance (i.e. not all swarm members notified
                // of the incoming call))
                return new CrAction(Cr.Stop, CrEvent.UserRelease, CrUcid.Clear);
            }

            // Same-state transitions

            // Normal -> Far End State Change
            if ((currentStateMachine == CloudDialToneStateMachine.Normal) && (nextStateMachine == CloudDialToneStateMachine.Leg2Supervisor))
            {
                // Local Call ended unexpectedly
                if (preTransitionState.IsAllBusy && postTransitionState.IsAllBusy)
                    return new CrAction(Cr.Stop, CrEvent.AutoRelease, CrUcid.None);

                // IRing call abandoned unexpectedly
                if (preTransitionState.IsIRing && postTransitionState.IsIRing)
                    return new CrAction(Cr.Stop, CrEvent.AutoRelease, CrUcid.None);
            }

            // All Busy -> Active Change
            if (
                (currentStateMachine == CloudDialToneStateMachine.Leg1Supervisor) &&
                (nextStateMachine == CloudDialToneStateMachine.Normal)
                )
            {
                // Leg1Supervisor to Normal: with both states AllBusy, ConCh decides the result,
                // giving a Barge event when true and a Stop/AutoRelease/Clear when false. For
                // example, AllBusy to AllBusy with ConCh false passes the UserRelease list and the
                // two tests after it, then returns at the last check of this block.
                if (preTransitionState.IsAllBusy)
                {
                    //  Conference dropped to active state
                    if (postTransitionState.IsIdle ||
                        postTransitionState.IsAllHeld ||
                        postTransitionState.IsPeerInitiated ||
                        postTransitionState.IsUBusy ||
                        postTransitionState.IsURing)
                        return new CrAction(Cr.Stop, CrEvent.UserRelease, CrUcid.Clear);
                }
                if (preTransitionState.IsAllBusy &&
                    postTransitionState.IsInitiated || postTransitionState.IsOffline)
                {
                    return new CrAction(Cr.Stop, CrEvent.AutoRelease, CrUcid.Clear);
                }

                // IHold to Initiated or Offline writes no line (Cr None) but still hands
                // CrUcid.Clear back to the caller.
                if (preTransitionState.IsIHold &&
                    (postTransitionState.IsInitiated || postTransitionState.IsOffline)
                    ) return new CrAction(Cr.None, CrEvent.None, CrUcid.Clear);

                //  User barge into Conference added
                if (preTransitionState.IsAllBusy &&
                    postTransitionState.IsAllBusy &&
                    preconditions.ConCh)
                    return new CrAction(Cr.Event, CrEvent.Barge, CrUcid.None);

                if (preTransitionState.IsAllBusy &&
                    postTransitionState.IsAllBusy &&
                    !preconditions.ConCh)
                    return new CrAction(Cr.Stop, CrEvent.AutoRelease, CrUcid.Clear);
            }

            //  Transfer to Normal Call
            if (
                (currentStateMachine == CloudDialToneStateMachine.Leg1Peer) &&
                (nextStateMachine == CloudDialToneStateMachine.Normal)
                )
            {
                // Leg1Peer to Normal: AllBusy to AllBusy is a Barge event only when ConCh is true;
                // otherwise the block below closes it with AutoRelease.
                if (preTransitionState.IsAllBusy &&
                    postTransitionState.IsAllBusy &&
                    preconditions.ConCh == true)
                {
                    //  User barge into Conference added
                    return new CrAction(Cr.Event, CrEvent.Barge, CrUcid.None);
                }
                if (preTransitionState.IsAllBusy)
                {
                    //  Transfer dropped to active state
                    if (postTransitionState.IsInitiated ||
                        postTransitionState.IsAllBusy ||
                        postTransitionState.IsOffline)
                        return new CrAction(Cr.Stop, CrEvent.AutoRelease, CrUcid.Clear);
                }
            }

            //  Off Device to Normal Call
            if (
                (currentStateMachine == CloudDialToneStateMachine.Leg2Peer) &&
                (nextStateMachine == CloudDialToneStateMachine.Normal) &&
                (preTransitionState.IsAllBusy)
                )
            {
                //  User A drop Off Device call to active state
                if (postTransitionState.IsInitiated ||
                    postTransitionState.IsAllBusy ||
                    postTransitionState.IsOffline)
                    return new CrAction(Cr.Stop, CrEvent.AutoRelease, CrUcid.Clear);
            }

            //  Group Call

            if (
                (currentStateMachine == CloudDialToneStateMachine.Normal) &&
                (nextStateMachine == CloudDialToneStateMachine.Normal)
                )
            {
                // The group ringing transitions below only apply when both state machines are
                // Normal.
                if (preTransitionState.IsIRing && postTransitionState.IsGRing)
                {
                    //  User A <- > User B to User A < - > User B + User C
                    return new CrAction(Cr.Event, CrEvent.Barge, CrUcid.None);
                }

                // PeerRing to GRing opens a new record as a Barge with a new ucid, unlike IRing to
                // GRing, which only adds an event to the existing record.
                if (preTransitionState.IsPeerRing && postTransitionState.IsGRing)
                {
                    //  User B Box On to User A < - > User B + User B Box On
                    return new CrAction(Cr.Start, CrEvent.Barge, CrUcid.Create);
                }

                if (preTransitionState.IsGRing && postTransitionState.IsAllBusy)
                {
                    //  User B Answer Box On ring
                    return new CrAction(Cr.Event, CrEvent.Connect, CrUcid.None);
                }

                if (preTransitionState.IsGRing && postTransitionState.IsIRing)
                {
                    //  User B Drop Box On to User A <- > User B + User C
                    return new CrAction(Cr.Event, CrEvent.Barge, CrUcid.None);
                }

                // Leaving group ring for PeerRing is the one group move that closes as
                // GroupRingRelease.
                if (preTransitionState.IsGRing && postTransitionState.IsPeerRing)
                {
                    //  User B Drop from a Group Call , stop audio
                    return new CrAction(Cr.Stop, CrEvent.GroupRingRelease, CrUcid.Clear);
                }

                if (preTransitionState.IsGRing && postTransitionState.IsGRing)
                {
                    //  User A = = > User A , Stay in Group Call , Other Box On State Cahnge
                    return new CrAction(Cr.Event, CrEvent.Barge, CrUcid.None);
                }
                // GRing to Initiated or Offline closes as an incomplete release.
                if (preTransitionState.IsGRing && postTransitionState.IsInitiated)
                {
                    //  One Box On Restart
                    return new CrAction(Cr.Stop, CrEvent.IncompleteRelease, CrUcid.Clear);
                }
                if (preTransitionState.IsGRing && postTransitionState.IsOffline)
                {
                    //  All Box On Restart
                    return new CrAction(Cr.Stop, CrEvent.IncompleteRelease, CrUcid.Clear);
                }
            }

            // Fallback for AllBusy to AllBusy on machine pairs not handled above. Same-machine
            // pairs have already returned Barge, and the Normal-to-Leg2Supervisor, Leg1Supervisor,
            // Leg1Peer and Leg2Peer pairs have returned their own actions.
            if (preTransitionState.IsAllBusy && postTransitionState.IsAllBusy)
            {
                //  User barge into Conference added
                return new CrAction(Cr.Event, CrEvent.Barge, CrUcid.None);
            }

            // No transition matched: every part is None, which UpdateCloudDialToneActivityRecord
            // treats as nothing to write.
            return new CrAction(Cr.None, CrEvent.None, CrUcid.None);
        }

        public string GetTimeStamp()
        {
            // Same call and zero argument as CreateActivityRecord uses for a new record's
            // timestamp.
            return _refreshLoginService.GenerateTimeStampString(0);
        }

        /// <summary>
        /// Closes the button's open record with ToggleDevice, reusing the record's own peers. Only
        /// a concrete CdtExtensionAppearanceModel with an open record is handled; anything else
        /// returns without writing.
        /// </summary>
        public void ToggleDeviceStop(ICdtExtensionAppearanceModel button, SocketObjectRecorder socketObjectRecorder = null)
        {
            if (button is CdtExtensionAppearanceModel cdtButton && _activeCallRecords.TryGetValue(cdtButton.C9RefNum, out var callRecord))
            {
                // The flag is true while the Stop line is written, and ClearUpCallRecord sets it
                // back to false when it closes the record.
                cdtButton.DeviceToggling = true;
                UpdateCloudDialToneActivityRecord(cdtButton, new CrAction(Cr.Stop, CrEvent.ToggleDevice, CrUcid.None), callRecord.Peers,
                    button.LastReceivedSo.DeviceFailureFlag, socketObjectRecorder);
            }
        }

        /// <summary>
        /// Splits the record at a new recording file. Stop/RecordingFileChange closes the current
        /// record, which also empties RecordingFile. The new file name is then set, and
        /// Start/RecordingFileChange opens a fresh record. With no open record, only the Start line
        /// is written.
        /// </summary>
        public void RotateRecordingFile(ICdtExtensionAppearanceModel button, string fileName)
        {
            // Rotate Activity Record recording file
            var cdtButton = button as CdtExtensionAppearanceModel;
            // One recorder is shared by both lines, so they carry the same reference number and
            // the WaveFileExpired reason.
            var socketObjectRecorder = new SocketObjectRecorder(button.C9RefNum, RecorderReason.WaveFileExpired);
            
            if (_activeCallRecords.TryGetValue(button.C9RefNum, out var callRecord))
            {
                UpdateCloudDialToneActivityRecord(cdtButton, new CrAction(Cr.Stop, CrEvent.RecordingFileChange, CrUcid.None), callRecord.Peers,
                    button.LastReceivedSo.DeviceFailureFlag, socketObjectRecorder);
            }
            // Set after the Stop because closing the record empties RecordingFile; set earlier,
            // the name would be wiped before the new record starts.
            cdtButton.RecordingFile = fileName;
            // Peers come from the closed record when there was one. Otherwise they are built from
            // the last socket object's sessions, leaving out conference, gateway and the current
            // user's sessions, with an empty session list if any step yields null.
            var peers = callRecord?.Peers ??
                        (button.LastReceivedSo.Sessions.ExcludeConference()?.ExcludeGateway()?.ExcludeUser(_userInfoCacheService.Value.UserName)
                            ?.ToList() ?? new List<Session>()).SessionUsersToPeers();
            
            UpdateCloudDialToneActivityRecord(cdtButton, new CrAction(Cr.Start, CrEvent.RecordingFileChange, CrUcid.None), peers,
                button.LastReceivedSo.DeviceFailureFlag, socketObjectRecorder);
        }

        /// <summary>
        /// Records a recording on/off change as a Stop followed by a Start with the same event. The
        /// event is RecordingStop when the new file name is null, empty or whitespace, and
        /// RecordingStart otherwise. Requires a concrete model with an open record; otherwise
        /// nothing is written.
        /// </summary>
        public void RecordingOnDemandChanged(ICdtExtensionAppearanceModel button, SocketObject so, string fileName)
        {
            // Stop and/or start recording
            if (button is CdtExtensionAppearanceModel cdtButton && _activeCallRecords.TryGetValue(cdtButton.C9RefNum, out var callRecord))
            {
                var crEvent = string.IsNullOrWhiteSpace(fileName) ? CrEvent.RecordingStop : CrEvent.RecordingStart;
                // AR updates rely on RecordingFile changes. Add an explicit 'flush and stop' clearing first.
                cdtButton.RecordingFile = string.Empty;
                UpdateCloudDialToneActivityRecord(cdtButton, new CrAction(Cr.Stop, crEvent, CrUcid.None), callRecord.Peers, 
                    button.LastReceivedSo.DeviceFailureFlag, so.SocketObjectRecorder);
                // The new name is set only between the two writes, so the Start opens a new record
                // with this file after the Stop has removed the old one. The Start reuses the
                // peers captured from the closed record.
                cdtButton.RecordingFile = fileName;
                UpdateCloudDialToneActivityRecord(cdtButton, new CrAction(Cr.Start, crEvent, CrUcid.None), callRecord.Peers,
                    button.LastReceivedSo.DeviceFailureFlag, so.SocketObjectRecorder);
            }
        }

        /// <summary>
        /// Builds a record from the button's unique identifier, the cached session id, the AR
        /// version and a fresh timestamp. It stores the record under the button's C9RefNum and
        /// tells the gateway the call id with that timestamp. Dictionary.Add throws on an existing
        /// key, so callers check for an open record first, as GenerateCloudDialToneActivityRecord
        /// does.
        /// </summary>
        private CloudDialToneCallRecord CreateActivityRecord(ICdtExtensionAppearanceModel button,
            List<string> peers, DeviceFailureFlag deviceFailureFlag)
        {
            var sessionId = _userInfoCacheService.Value.SessionId;
            var arVersion = _assemblyService.GetArVersion();
            var timeStamp = _refreshLoginService.GenerateTimeStampString(0);
            var activityRecord = new CloudDialToneCallRecord(button.ActivityRecordUniqueIdentifier, sessionId, peers, button, button.IsRecordingOn,
                arVersion, timeStamp, deviceFailureFlag);

            _activeCallRecords.Add(button.C9RefNum, activityRecord);
            _gatewayService.SetUiCallId(button.C9RefNum, button.ActivityRecordUniqueIdentifier, timeStamp);
            return activityRecord;
        }

        /// <summary>
        /// Refreshes peers, button details and the failure flag on the record before a line is
        /// written, so Event and Stop lines carry the latest values.
        /// </summary>
        private void UpdateActivityRecord(ICdtExtensionAppearanceModel button, List<string> peers, CloudDialToneCallRecord callRecord,
            DeviceFailureFlag deviceFailureFlag)
        {
            callRecord.UpdateCallRecord(peers, button, deviceFailureFlag);
        }

        /// <summary>
        /// Central writer for actions, apart from the ToggleBoxOnDevice stop and log-off stops,
        /// which write directly. A Start needs no open record and creates one; Event and Stop need
        /// an open record; any other Cr is rejected with a warning. Returns false when nothing was
        /// written and true otherwise, including the suppressed Barge case.
        /// </summary>
        private bool GenerateCloudDialToneActivityRecord(CrAction crAction,
            ICdtExtensionAppearanceModel button, List<string> peers, DeviceFailureFlag deviceFailureFlag, SocketObjectRecorder recorder)
        {
            CloudDialToneCallRecord callRecord;
            if (crAction.Cr.IsStart)
            {
                // A second Start is refused rather than replacing the open record, so the earlier
                // record can still be stopped.
                if (_activeCallRecords.ContainsKey(button.C9RefNum))
                {
                    _logService.Warn(
                        $"Cloud Dial Tone AR: Failed to create start AR due to ongoing call. c9refNum={button.C9RefNum} file={button.RecordingFile}");
                    return false;
                }

                callRecord = CreateActivityRecord(button, peers, deviceFailureFlag);
            }
            else if (crAction.Cr.IsEvent)
            {
                if (_activeCallRecords.TryGetValue(button.C9RefNum, out callRecord))
                {
                    UpdateActivityRecord(button, peers, callRecord, deviceFailureFlag);
                    // When callRecord.AreSamePeers() is true after the update, a Barge writes no
                    // line but still counts as success.
                    if (crAction.CrEvent.IsBarge && callRecord.AreSamePeers())
                    {
                        return true;
                    }
                }
                else
                {
                    var warning =
                        $"Cloud Dial Tone AR: Could not allocate existing AR for update. c9refNum={button.C9RefNum} file={button.RecordingFile}";
                    _logService.Warn(warning);
                    return false;
                }
            }
            else if (crAction.Cr.IsStop)
            {
                // A Stop with no open record writes nothing, so a repeated stop only logs a
                // warning.
                if (_activeCallRecords.TryGetValue(button.C9RefNum, out callRecord))
                {
                    UpdateActivityRecord(button, peers, callRecord, deviceFailureFlag);
                }
                else
                {
                    _logService.Warn(
                        $"Cloud Dial Tone AR: Stop Called, with no start Record. c9refNum={button.C9RefNum} file={button.RecordingFile} CrEvent={crAction.CrEvent} UcId={crAction.CrUcid}");
                    return false;
                }
            }
            else
            {
                // Cr None, or any value that is not Start, Event or Stop, ends here.
                _logService.Warn(
                    $"Cloud Dial Tone AR: Invalid Cr type. Cr={crAction.Cr} c9refNum={button.C9RefNum}");
                return false;
            }

            // The line is written before a Stop removes the record, so the Stop line still reads
            // the record's final peers and file.
            InsertActivityRecord(callRecord, crAction, recorder);
            if (crAction.Cr.IsStop)
            {
                ClearUpCallRecord(button);
            }

            return true;
        }

        /// <summary>
        /// Splits a record when the audio device changes. It writes Stop/ToggleDevice on the old
        /// record and removes the entry directly rather than through ClearUpCallRecord, so the
        /// button keeps its RecordingFile and DeviceToggling. It then opens a new record through
        /// the Start path. The removal must come first, or the Start would be refused as an ongoing
        /// call.
        /// </summary>
        private void ToggleBoxOnDevice(CloudDialToneCallRecord callRecord, ICdtExtensionAppearanceModel button, List<string> peers, DeviceFailureFlag deviceFailureFlag,
                   SocketObjectRecorder socketObjectRecorder = null)
        {
            InsertActivityRecord(callRecord, new CrAction(Cr.Stop, CrEvent.ToggleDevice, CrUcid.None), socketObjectRecorder);
            _activeCallRecords.Remove(button.C9RefNum);
            UpdateCloudDialToneActivityRecord(button, new CrAction(Cr.Start, CrEvent.ToggleDevice, CrUcid.None), peers,
                deviceFailureFlag, socketObjectRecorder);
        }

        /// <summary>
        /// Appends the local, server and round-trip timings to the notes and adds the line under
        /// the current user name as a CloudDialTone record, passing through the far-end list,
        /// button label and recorder.
        /// </summary>
        private void UpdateDbActivityRecord(string c9Ref, List<CdtFarEndUserInformation> endUsers, string notes, string buttonLabel,
                   SocketObjectRecorder recorder)
        {
            var tsNow = _refreshLoginService.LocalTimeEpochMs;
            var u = _userInfoCacheService.Value;
            _dbActivityRecordStringService.Add(u.UserName, CallRecordType.CloudDialTone, "crCDT", "c9client",
                notes + string.Format($",tsnow={tsNow},tsserver={_refreshLoginService.ServerTimeEpochMs},tsrtt={_refreshLoginService.ServerRoundtripMs}"),
                c9Ref, endUsers, string.Empty, buttonLabel, null, recorder);
        }

        /// <summary>
        /// Lookup that logs a warning when nothing is found; callers treat null as "no record" and
        /// fall back to their ordinary branch.
        /// </summary>
        private CloudDialToneCallRecord TryAndGetCallRecord(string c9RefNum)
        {
            if (_activeCallRecords.TryGetValue(c9RefNum, out var result))
            {
                return result;
            }
            _logService.Warn("Cloud Dial Tone AR: Can't find Call Record. c9RefNum=" + c9RefNum);

            return null;
        }

        /// <summary>
        /// Ends a call for the button: drops its record, empties the recording file and clears the
        /// toggling flag, so the next Start begins with no file and the flag off.
        /// </summary>
        private void ClearUpCallRecord(ICdtExtensionAppearanceModel button)
        {
            _activeCallRecords.Remove(button.C9RefNum);
            button.RecordingFile = string.Empty;
            button.DeviceToggling = false;
        }

        /// <summary>
        /// Generates a new ucid as a GUID in "N" format (32 hex digits, no hyphens). It stores the
        /// ucid on the button, where CreateActivityRecord later reads it as the record's
        /// identifier, and registers it with the gateway with an empty timestamp.
        /// </summary>
        public void SetLineAppearanceGatewayUcId(ICdtExtensionAppearanceModel button)
        {
            // initiate gateway call record client ucid (the same ucid represents in grok log)
            var ucid = _dbActivityRecordStringService.GetGuid().ToString("N");
            button.ActivityRecordUniqueIdentifier = ucid;
            _gatewayService.SetUiCallId(button.C9RefNum, ucid, string.Empty);
        }

        /// <summary>
        /// Closes every open record at log-off. Returns null when nothing is open, so callers must
        /// check for null before awaiting. Otherwise the returned source completes once the gateway
        /// queue has run the closing work.
        /// </summary>
        public TaskCompletionSource<object> OnLogOff()
        {
            _logService.Info("CloudDialToneActivityRecordService: OnLogOff Started.");
            if (_activeCallRecords == null || _activeCallRecords.Count == 0)
            {
                _logService.Info("CloudDialToneActivityRecordService: OnLogOff Finished. No Active Call Records.");
                return null;
            }

            // The keys are copied so the queued loop can remove entries without enumerating the
            // dictionary it changes.
            var activeCdtCallKeys = _activeCallRecords.Keys.ToList();
            var tcs = new TaskCompletionSource<object>();
            _gatewayService?.RunOnGatewayQueue(gateway =>
            {
                foreach (var c9RefNum in activeCdtCallKeys)
                {
                    // Each key is looked up again because the queued work runs later and an entry
                    // may have been removed by then; missing keys are skipped.
                    var callRecord = TryAndGetCallRecord(c9RefNum);
                    if (callRecord != null)
                    {
                        var crAction = new CrAction(Cr.Stop, CrEvent.UserRelease, CrUcid.None);
                        // Writes the Stop line directly with a Logoff recorder and removes the
                        // entry without ClearUpCallRecord, so the buttons' recording files and
                        // toggling flags stay as they were.
                        InsertActivityRecord(callRecord, crAction, new SocketObjectRecorder(c9RefNum, RecorderReason.Logoff));
                        _activeCallRecords.Remove(c9RefNum);
                    }
                }

                tcs.SetResult(null);
                _logService.Info("ButtonStore: OnLogOff Finished.");
            });
            return tcs;
        }

        /// <summary>
        /// Formats one notes line from the action and the record. For a call with far ends numbered
        /// 100 and 200, the far-end part reads "connectedNumbers=100;200". audioDeviceFailure is
        /// "true" only when the failure flag matches the record's audio device target.
        /// </summary>
        private void InsertActivityRecord(CloudDialToneCallRecord callRecord, CrAction crAction, SocketObjectRecorder recorder)
        {
            var cr = $"cr={crAction.Cr.GetCdtCallRecordString()},";
            var crEvent = $"crEvent={crAction.CrEvent.GetCdtCallRecordEventString() ?? string.Empty},";
            var users = callRecord.ToUsers();
            var fileName = callRecord.GetRecordingFileName();
            var deviceFile = $"iface={callRecord.AudioDeviceTarget.ToiFace()},";
            var farEnds = string.Join(";", callRecord.FarEndInformation.Select(x => x.ConnectedNumber));
            var connectedNames = string.Join(";", callRecord.FarEndInformation.Select(x => x.ContactName));
            var farEndDetails = $"connectedNumbers={farEnds},farEndContactName={connectedNames},myNumber={callRecord.ExtensionNumber},ExtLine={callRecord.InstanceId},";
            var audioFailure = $"audioDeviceFailure={(callRecord.DeviceFailureFlag.MatchesDevice(callRecord.AudioDeviceTarget) ? "true" : "false")},";

            // The parts are joined in a fixed order ending with the record's own string form. The
            // cr, crEvent, iface, far-end and failure parts carry their own trailing commas; the
            // file name and users text are inserted as produced.
            var notes = $"{cr}{crEvent}{fileName}{deviceFile}{users}{farEndDetails}{audioFailure}{callRecord}";
            UpdateDbActivityRecord(callRecord.C9Ref, callRecord.FarEndInformation, notes, callRecord.ButtonLabel, recorder);
        }
    }
}
