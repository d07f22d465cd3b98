using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DalbeDex.Common.Components.CallManager.LineManager;
using MineTra.Contracts;

namespace DalbeDex.Common.Components.CallManager
{
  /// <summary>
  /// Holds all calls and tracks which are expanded, collapsed, transfer legs or conference legs in
  /// the call wells.
  /// </summary>
  public interface ICallStore
  {
    /// <summary>
    /// Determines if there is an active call that is expanded in a call well
    /// </summary>
    CallModel ExpandedActiveCall { get; }

    /// <summary>
    /// A list of call that have been transferred to the inactive state. They can be expanded but not unless 'TransferToggled' is called first
    /// NOTE: This is not the same as calls on hold that are displayed collapsed. These are displayed in half of the screen
    /// </summary>
    CallModel CollapsedActiveCall1 { get; }
    /// <summary>
    /// Second collapsed call; with CollapsedActiveCall1 these fill the two halves of the call well.
    /// </summary>
    CallModel CollapsedActiveCall2 { get; }

    /// <summary>
    /// The two legs of a transfer in progress; both are settable so the transfer flow can reassign
    /// them.
    /// </summary>
    CallModel TransferLeg1 { get; set; }
    CallModel TransferLeg2 { get; set; }

    /// <summary>
    /// Cisco only.
    /// A workaround to show a fake second call well transfer call while Cisco returns even though the transfer is complete
    /// </summary>
    CallModel CiscoTransferLeg2PlaceHolder { get; set; }

    /// <summary>
    /// A set of calls that have been conferenced together & are in the CollapsedActiveCalls. We use these a leg of a conference
    /// Empty until OnConference is called.
    ///
    /// Used for case where + button placed on 4-way conference to add it as leg1 or leg2 to 3-way conference
    /// </summary>
    CallModel ConferenceLeg1 { get; }
    /// <summary>
    /// Second conference leg; see ConferenceLeg1. Both are set through SetConferenceLeg1 and
    /// SetConferenceLeg2.
    /// </summary>
    CallModel ConferenceLeg2 { get; }

    /// <summary>
    /// List of all calls
    /// </summary>
    ObservableCollection<CallModel> Calls { get; }
        
    /// <summary>
    /// List of calls that are in a state where they can be displayed
    /// </summary>
    ObservableCollection<CallModel> LiveCalls { get; }

    /// <summary>
    /// Sets a call to an active state
    /// </summary>
    /// <param name="callToActivate">The call to activate</param>
    /// <param name="callToDeactivate">The call to deactivate if applicable</param>
    /// <returns>The call that was just deactivated if any</returns>
    CallModel SetActiveCall(CallModel callToActivate, CallModel callToDeactivate = null);
        
    /// <summary>
    /// Remove a call from the active list
    /// </summary>
    /// <param name="callModel">The call to remove</param>
    void RemoveActiveCall(CallModel callModel);

    /// <summary>
    /// Find a call by call id
    /// </summary>
    /// <param name="callId">The call id to search for</param>
    /// <returns>The item found or null if not found</returns>
    CallModel GetCallModelFromCallId(string callId);

    /// <summary>
    /// Find a call by global call id
    /// </summary>
    /// <param name="globalCallId">The call id to search for</param>
    /// <returns>The item found or null if not found</returns>
    CallModel GetCallModelFromGlobalCallId(string globalCallId);

    /// <summary>
    /// Find a call by remote tag
    /// </summary>
    /// <param name="remoteTag">The call id to search for</param>
    /// <returns>The item found or null if not found</returns>
    CallModel GetCallModelFromRemoteTag(string remoteTag);
       
    /// <summary>
    /// Setup the calls
    /// </summary>
    void Setup();
        
    /// <summary>
    /// Destroy the calls
    /// </summary>
    void TearDown();
        
    /// <summary>
    /// Returns true if calls can be swapped in either box
    /// </summary>
    bool CanSwap { get; }
        
    /// <summary>
    /// Swaps an active call with the call on 'hold' 
    /// </summary>
    CallModel Swap(CallModel callModel);

    /// <summary>
    /// Finds a call Holding/Inactive in the CallWell using calltodeactivatedevice
    /// </summary>
    CallModel GetActiveCallWithDevice(CallModel callToActivate);

    /// <summary>
    /// Finds the active call that is using the given audio device.
    /// </summary>
    CallModel GetActiveCallWithDevice(AudioDeviceTarget deviceTarget);
    /// <summary>
    /// Checks whether a new call is being placed on a device already used by a 3-way conference
    /// while auto-hold applies.
    /// </summary>
    bool IsMakingCallOnThreeWayConferenceCallDeviceWhenAutoHold(AudioDeviceTarget deviceTarget);
    /// <summary>
    /// Puts replacement in the active slot held by toReplace.
    /// </summary>
    void ReplaceActive(CallModel replacement, CallModel toReplace);
    /// <summary>
    /// Removes the call from the collapsed area and returns the call affected.
    /// </summary>
    CallModel DeactivateCallFromCollapsedArea(CallModel callToDeactivate);

    void SetConferenceLeg1(CallModel callModel);
    void SetConferenceLeg2(CallModel callModel);
    /// <summary>
    /// Clears both conference legs.
    /// </summary>
    void ClearConference();
    /// <summary>
    /// Runs executionTask once holdTimeInSecond has elapsed during a transfer hold, unless
    /// StopTransferHoldTimer is called first.
    /// </summary>
    void StartTransferHoldTimer(double holdTimeInSecond, Action executionTask);
    void StopTransferHoldTimer();
    bool IsActiveOnUI(CallModel callModel);
    void EstablishConference();
    /// <summary>
    /// GetActiveOnlineCalls is the narrower of these two sets.
    /// </summary>
    IEnumerable<CallModel> GetActiveCalls();
    IEnumerable<CallModel> GetActiveOnlineCalls();
    /// <summary>
    /// Ends the 3-way conference made up of the two given calls.
    /// </summary>
    void End3WayConference(CallModel callModel, CallModel callModelOtherConferenceCall);

    /// <summary>
    /// Set 'callModel.IsBarged' to true after a call has been completed using IsBarged flags for other conference calls and JoinConference. We can also use this to set flag for conference call from CallWell
    /// </summary>
    /// <param name="callModel">The CallModel</param>
    bool CanJoin3WayBBConference(CallModel callModel);
  }
}
