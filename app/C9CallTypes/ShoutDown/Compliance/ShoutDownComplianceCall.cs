/*
 * Tracks one shout compliance call, built from a ucid and the request's channel, user, version,
 * Opus and reference fields. CreateCallRecord builds each record bound to this call,
 * ShouldCreateCallRecord gates record creation by state and reason, and ShouldForceTerminate looks
 * only at the latest record and the request's reason.
 */
using System.Linq;
using DrameNix.Common.Compliance;
using C9StateMachine;

namespace C9CallTypes.ShoutDown.Compliance;

public class ShoutDownComplianceCall : ComplianceCallBase<ShoutDownComplianceRequest, ShoutDownState>
{
    public ShoutDownComplianceCall(string ucid, ShoutDownComplianceRequest request)
        : base(ucid, request.VcId, request.VcInstId, request.UsID, request.Version, request.OpusVad, request.C9ReferenceNumber)
    {
    }
    
    /// <summary>
    /// Checks run in order. A missing, ended or activity-less last record decides the outcome
    /// before the far-end mute reasons are looked at.
    /// </summary>
    public override ComplianceForceTerminationReason ShouldForceTerminate(ShoutDownComplianceRequest request)
    {

        // Only the most recent record is examined, so earlier records never change the outcome.
        var lastCallRecord = ComplianceCallRecords.LastOrDefault();
        if (lastCallRecord == null)
            return ComplianceForceTerminationReason.NoCallRecord;
        if (lastCallRecord.IsEnded)
            return ComplianceForceTerminationReason.AlreadyEnd;
        if (!lastCallRecord.ActivityRecords.Any())
            return ComplianceForceTerminationReason.EmptyCallRecord;
        // Example: an open last record with one activity and an unmuted far-end reason returns
        // FarEndOtherUUserUnMutedSpeakerButton, while any other reason returns None.
        if(request.ComplianceRequestReason == ComplianceRequestReason.FarEndOtherUUserMutedSpeakerButton)
            return ComplianceForceTerminationReason.FarEndOtherUUserMutedSpeakerButton;
        if(request.ComplianceRequestReason == ComplianceRequestReason.FarEndOtherUUserUnMutedSpeakerButton)
            return ComplianceForceTerminationReason.FarEndOtherUUserUnMutedSpeakerButton;
        return ComplianceForceTerminationReason.None;
        
    }

    /// <summary>
    /// The timeStamp is passed on unchanged to the new record.
    /// </summary>
    protected override IComplianceCallRecord<ShoutDownComplianceRequest, ShoutDownState> CreateCallRecord(ShoutDownComplianceRequest request, string timeStamp)
    {
        return new ShoutDownComplianceCallRecord(this, request, timeStamp);
    }
    
    protected override bool ShouldCreateCallRecord(ShoutDownComplianceRequest request)
    {
        // A record starts only in a busy state. A far-end mute request never opens one.
        return request.CurrentState.IsShoutDownBusyState(request.IsGatewayUBusySignaledOnly) && request.ComplianceRequestReason != ComplianceRequestReason.FarEndOtherUUserMutedSpeakerButton;
    }
}
