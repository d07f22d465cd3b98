using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DalbeDex.Common.Components.Services.ExtensionServices;
using DalbeDex.Common.Models;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.Pbx.Models;
using MineTra.Contracts;
using DrameNix.Common.Components.Core;
using PbxConnectType = C9CallTypes.Pbx.Contracts.Services.PbxServices.Models.PbxConnectType;

namespace DalbeDex.Common.Components.CallManager
{
  /// <summary>
  /// Entry point for user call actions; each action takes an InvokeSource so the originating UI
  /// surface is known.
  /// </summary>
  public interface ICallManager
  {
    /// <summary>
    /// Connect to a specified contact
    /// </summary>
    /// <param name="connectToNumber">the contact to connect to</param>
    /// <param name="farEndContactName">A nice name for the contact</param>
    /// <param name="contactId">the database id of teh contact</param>
    /// <param name="phoneNumberType">The end point type to connect to</param>
    /// <param name="connectType">How to connect, Transfer/Conference</param>
    /// <param name="invokeSource">Originating source call was invoked from</param>
    /// <param name="redialFrom"> Redial from CallHistory if not null</param>
    void ConnectToContact(string connectToNumber, string farEndContactName, long contactId, PhoneNumberType phoneNumberType, PbxConnectType connectType, InvokeSource invokeSource, IExtension extensionToUse = null, ICallHistoryEntry redialFrom = null);

    /// <summary>
    /// Accept an incoming call
    /// </summary>
    /// <param name="callModel">The incoming call model to accept</param>
    /// <param name="invokeSource">Originating source call was invoked from</param>
    void AcceptIncomingCall(CallModel callModel, InvokeSource invokeSource);

    /// <summary>
    /// Put a call on hold
    /// </summary>
    /// <param name="callModel">The call to put on hold</param>
    /// <param name="removeCall">if Shared Line hold, this flag indicates if the call to be removed from CM's list</param>
    /// <param name="invokeSource">Originating source call was invoked from</param>
    CallModel HoldCall(CallModel callModel, bool removeCall, DrameNix.Common.DialPadState.InvokeSource invokeSource);

    /// <summary>
    /// Completes a transfer
    /// </summary>
    /// <param name="callModel">A call in the active transfer to toggle</param>
    /// <param name="invokeSource">Originating source call was invoked from</param>
    /// <param name="fromCloudHub">Determines if user initiated call hold action from CC Client</param>
    void TransferHold(CallModel callModel, InvokeSource invokeSource, bool fromCloudHub = false);

    /// <summary>
    /// Creates a conference
    /// </summary>
    /// <param name="callModel">A call in the active conferene to toggle</param>
    /// <param name="invokeSource">Originating source call was invoked from</param>
    /// <param name="fromCloudHub">Determines if user initiated call hold action from CC Client</param>
    CallModel ConferenceHold(CallModel callModel, InvokeSource invokeSource, bool fromCloudHub = false);

    /// <summary>
    /// Toggle between headset/handset
    /// </summary>
    /// <param name="callModel">The call to change audio device</param>
    /// <param name="invokeSource">Originating source call was invoked from</param>
    void ToggleCallDevice(CallModel callModel, InvokeSource invokeSource);

    /// <summary>
    /// Resume a call on hold
    /// </summary>
    /// <param name="callModel">The call to resume</param>
    /// <param name="invokeSource">Originating source call was invoked from</param>
    void ResumeCall(CallModel callModel, InvokeSource invokeSource);

    /// <summary>
    /// Hang up a call
    /// </summary>
    /// <param name="callModel">The call to hang up</param>
    /// <param name="releaseReason">The reson the call is hanging up</param>
    /// <param name="invokeSource">Originating source call was invoked from</param>
    void HangUpCall(CallModel callModel, ReleaseReason releaseReason, InvokeSource invokeSource);

    /// <summary>
    /// Plays a DTMF tone on the call
    /// </summary>
    /// <param name="callModel">The call to play the tone on</param>
    /// <param name="tone">The tone(s) to play</param>
    void SendTone(CallModel callModel, string tone);

    /// <summary>
    /// Barges into a call by some extension number
    /// </summary>
    /// <param name="callModel">The call to barge onto</param>
    /// <param name="invokeSource">Originating source call was invoked from</param>
    void BargeLine(CallModel callModel, InvokeSource invokeSource);

    /// <summary>
    /// Completes a conference. Ends the hold calls and connects the "real" calls.
    ///  Call is already setup for transfer so initiate what transfer flow expects to happen
    /// </summary>
    /// <param name="invokeSource">Originating source call was invoked from</param>
    void CompleteConference(CallModel callModel, InvokeSource invokeSource);

    /// <summary>
    /// Turns on/off message privacy
    /// </summary>
    /// <param name="on">True to turn it on, false to turn it off</param>
    void SetPrivacy(bool on);

    /// <summary>
    /// Toggles call mute.  Try toggle call mute if there's active call, notify toggle failed to trigger a toast if no call active.
    /// </summary>
    /// <param name="callModel">The call to mute</param>
    void TryToggleMute(CallModel callModel);

    /// <summary>
    ///  To keep track of toggled dnd setting
    /// </summary>
    void DndToggled(bool on);

    /// <summary>
    /// Set or reset the callModel mute state
    /// </summary>
    /// <param name="callModel">The call that whose mute state is to be changed</param>
    /// <param name="on">desired mute state</param>
    void SetMute(CallModel callModel, bool on);

    /// <summary>
    /// Raised anytime a calls parameters change
    /// </summary>
    event Action<CallModel> CallUpdate;

    /// <summary>
    /// Raised when the call becomes connected
    /// </summary>
    event Action<CallModel> CallConnected;

    /// <summary>
    /// Raised when a call ends
    /// </summary>
    event Action<CallModel> EndCall;

    /// <summary>
    /// Raised when a shared line instance is generated 
    /// </summary>
    event Action<CallModel> OnSharedLineUpdated;

    /// <summary>
    /// Raised when Call Failure
    /// </summary>
    event Action<CallModel, string> CallFailed;

    /// <summary>
    /// Rasied when Missed Call
    /// </summary>
    event Action CallMissed;

    /// <summary>
    /// Raised when a call privacy update occurs. true for privacy on. false for privacy off
    /// </summary>
    event Action<bool> PrivacyUpdate;

    /// <summary>
    /// Toggles the button board float setting
    /// </summary>
    bool UpdateButtonBoardFloat(DrariRia.Dto.ExtensionInfo extension, bool buttonBoardFloatEnabled);

    /// <summary>
    /// Prepares manager for removal
    /// </summary>
    void TearDown();

    /// <summary>
    /// Sets the audio settings
    /// </summary>
    void UpdateAudioSettings(int aec, int noiseSuppression, int agc);
    
    /// <summary>
    /// Returns quality statistics for the current active call as a string.
    /// </summary>
    string CurrentActiveCallQosStats();

    /// <summary>
    /// Swaps the selected call with the current expanded active call
    /// </summary>
    void Swap(CallModel callModel);

    /// <summary>
    /// Returns true if Large Conference is enabled. Required for Push-To-Talk
    /// </summary>
    bool LargeConferenceEnabled { get; }
    /// <summary>
    /// Raises CallUpdate for the given call so subscribers refresh.
    /// </summary>
    void FireCallUpdate(ICallModelBase callModelBase);
    /// <summary>
    /// Starts the tone for a call whose hold has timed out and recalled; StopHoldRecallTone ends
    /// it.
    /// </summary>
    Task PlayHoldRecallTone(ICallModelBase callModelBase);
    void StopHoldRecallTone(ICallModelBase callModelBase);
    /// <summary>
    /// Returns whether the transfer completed.
    /// </summary>
    bool CompleteTransfer(CallModel callModel);
    /// <summary>
    /// Stops ringing for the call with this id without answering or rejecting it.
    /// </summary>
    void SilenceCall(string callId);
    /// <summary>
    /// Volume applies to one audio device on one call, not globally.
    /// </summary>
    void SetVolume(ICallModel callModel, AudioDeviceTarget device, int volume);
    /// <summary>
    /// Receives the new recording files per device after a file rotation.
    /// </summary>
    void OnRecordingFileRotated(object sender, Dictionary<string, string> fileDeviceDict);
    /// <summary>
    /// ResetDefaultPrivacyFlag restores the default privacy state; GetDefaultPrivacy reports it.
    /// </summary>
    void ResetDefaultPrivacyFlag();
    bool GetDefaultPrivacy();
  }
}
