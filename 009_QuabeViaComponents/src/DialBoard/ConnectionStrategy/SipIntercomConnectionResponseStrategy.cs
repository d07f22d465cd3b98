using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.Models;
using C9CallTypes.Intercom.Contracts.Connection;
using C9CallTypes.Intercom.Contracts;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
  /// <summary>
  /// Result of answering or rolling over an incoming SIP intercom; the release reason is always
  /// SetupIntercom.
  /// </summary>
  public class SipIntercomConnectionResponseResult : ConnectionResultBase
  {
    public IntercomConnection ToConnect { get; set; }

    /// <summary>
    /// The setter ignores any assigned value, so the reason cannot be changed by callers.
    /// </summary>
    public override ReleaseReason ReleaseReason { get => ReleaseReason.SetupIntercom; set { return; } }

    /// <summary>
    /// In intercom responds scenario, the remote caller has placed us in a conference with others, so we will need to remove
    /// one or more conferences (intercom scenario). We will need hold onto the CallInfo of the remote caller that is in conference
    /// with us so that when we respond, we can target the call by the CallInfor id.  (Note: we cannot target a call by its station id because it may
    /// connect to different calls and multiple calls could exist with the same station id)
    /// </summary>
    public ISipIntercomCallInfo MatchedSipIntercomCallInfo { get; set; }



    public override string GenerateLog(string identifier)
    {
      // Returns an empty string rather than null so callers can concatenate the log safely.
      return base.GenerateLog(identifier) ?? "";
    }

    protected override string LogToConnect(string identifier)
    {
      return ToConnect is not null ? "ToConnect: \n - " + ToConnect.GenerateLog(identifier) : "ToConnect: Empty";
    }
  }

  public class SipIntercomConnectionResponseStrategy : ConnectionStrategyBase<SipIntercomConnectionResponseRequest, SipIntercomConnectionResponseResult>
  {
    private readonly IConnectionStore _connectionStore;
    private readonly IAudioDeviceManager _audioDeviceManager;

    public SipIntercomConnectionResponseStrategy(IConnectionStore connectionStore, IAudioDeviceManager audioDeviceManager) : base(audioDeviceManager)
    {
      _connectionStore = connectionStore;
      _audioDeviceManager = audioDeviceManager;
    }

    /// <summary>
    /// Always reports Success, even when no intercom matches the source or the match is not a SIP
    /// call; in that case the result is empty.
    /// </summary>
    public override SipIntercomConnectionResponseResult Execute(SipIntercomConnectionResponseRequest request)
    {
      var result = new SipIntercomConnectionResponseResult();
      var existing = _connectionStore.Match<IntercomConnection>(request.Source.C9RefNum);

      /*Now respond back or rollover the incoming LINE_MODE_ALERT on the station*/
      if (existing is not null)
      {
        if (existing.Underlying is ISipIntercomCallInfo callInfo)
        {
          switch (request.InvokeMode)
          {
            /*Responders will simply pass the matching callInfo to be used directly for the connection*/
            case IntercomInvokeMode.Respond:
            {
              // Respond creates no new connection here; the caller targets the existing call
              // through this CallInfo.
              result.MatchedSipIntercomCallInfo = callInfo;
              break;
            }
            case IntercomInvokeMode.Rollover:
            {
              // The old connection is removed from the store before rolling over, so whichever
              // branch follows, the store no longer holds it.
              _connectionStore.RemoveConnection(existing);
              // If the rollover is refused, the removed connection is handed back for release
              // instead of being reconnected.
              if (callInfo.RollOver())
              {
                result.ToConnect = _connectionStore.CreateIntercomConnection(existing.Device, callInfo, IntercomMode.Rollover);
              }
              else
              {
                result.ToRelease.Add(existing);
              }
              break;
            }
          }
        }
      }

      result.Outcome = ConnectionResultOutcome.Success;
      return result;
    }

    public override ConnectionStrategyType StrategyType => ConnectionStrategyType.SipIntercomResponseStrategy;
  }

  public class SipIntercomResponseCallInfo : IConnectionUnderlying
  {
    public string C9RefNum { get; set; }
    public CallType CallType => CallType.SipIntercom;

    /// <summary>
    /// Never ready for the call well.
    /// </summary>
    public bool GetIsReadyForCallWell() => false;
  }
}
