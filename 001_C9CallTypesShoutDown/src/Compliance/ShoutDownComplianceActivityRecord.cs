using System;
using System.Text;
using MineTra.Components.Gateway;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.Compliance;
using DrameNix.Common.Extensions;
using DrameNix.Common.Models;
using C9StateMachine;

namespace C9CallTypes.ShoutDown.Compliance;

/// <summary>
/// Every record is of type SPK with the "crSPK"/"ptt" tags. ToArString and NewToArString build the
/// same fields as comma-separated key=value text, in different orders.
/// </summary>
public class ShoutDownComplianceActivityRecord : ComplianceActivityRecordBase<ShoutDownComplianceRequest, ShoutDownState>
{
    private readonly string _crReason;
    private readonly string _startAction; 
    private readonly string _stopAction;
    private readonly string _users;
    private readonly string _micOnUsers;
    
    public ShoutDownComplianceActivityRecord(
        IComplianceCallRecord<ShoutDownComplianceRequest, ShoutDownState> parentCallRecord, 
        ShoutDownComplianceRequest request, string crEvent, string crReason, string timeStampNow, long serverTimeEpoch, long serverRoundtrip, string startAction, string stopAction, string users, string micOnUsers)
         : base(parentCallRecord, request, CallRecordType.Shoutdown, "crSPK", "ptt", crEvent, timeStampNow, serverTimeEpoch, serverRoundtrip)
    {
        _crReason = crReason;
        _startAction = startAction;
        _stopAction = stopAction;
        _users = users;
        _micOnUsers = micOnUsers;
    }
    
    public override string ToArString()
    {
        // rOpt is "1" when the parent call record is recorded and "0" otherwise.
        string recordingOption = ParentCallRecord.IsRecorded ? "1" : "0";
        string opusVad = OpusVad ? "ext=opus," : "";
        string file = string.IsNullOrEmpty(ParentCallRecord.RecordingFile)
            ? ""
            : $"file={ParentCallRecord.RecordingFile}," + opusVad;
        // This piece ends with a comma, because it sits between the marker and ts in the joined
        // string.
        string isFailedAudioDevice = $"audioDeviceFailure={(DeviceFailureFlag.MatchesDevice(ParentCallRecord.Device) ? "true" : "false")}" + ",";
        string marker = "ucID=" + ParentCallRecord.ParentCall.Ucid +
                        ",usID=" + ParentCallRecord.ParentCall.UsID +
                        ",vcID=" + ParentCallRecord.ParentCall.VcId +
                        ",vcInst=" + ParentCallRecord.ParentCall.VcInst +
                        ",rOpt=" + recordingOption +
                        ",ver=" + ParentCallRecord.ParentCall.Ver +
                        $",utcOffset={TimeZoneInfo.Local.GetUtcOffset(DateTime.Now)}";

        string multiChannelRecording = ParentCallRecord.RecordingChannelizedMode ==
                                       RecordingChannelizedMode.Channelized
            ? $"multiChannelRecording=true,"
            : string.Empty;
        
        // crActive and users are always written, even when they are empty. The optional fields are
        // written only when they are non-empty.
        string arSttr = "cr=" + Cr + "," +
                        "crEvent=" + CrEvent + ",";
        arSttr += $"crActive={_micOnUsers},";
        arSttr += $"users={_users},";
        if (!string.IsNullOrEmpty(_crReason))
        {
            arSttr += $"crReason={_crReason},";
        }
        if (!string.IsNullOrEmpty(_startAction))
        {
            arSttr += $"startAction={_startAction},";
        }
        if (!string.IsNullOrEmpty(_stopAction))
        {
            // The stop action is written under the key stopReason in both formats.
            arSttr += $"stopReason={_stopAction},";
        }
        // Each piece carries its own trailing comma, so file and multiChannelRecording disappear
        // cleanly when empty. ext=opus appears only together with a file.
        arSttr += $"iface={C9AudioRecDeviceTypeExtensions.ToiFace(ParentCallRecord.Device)}," +
                  file + multiChannelRecording + marker +
                  "," + isFailedAudioDevice +
                  "ts=" + ParentCallRecord.TimeStamp +
                  ",tsnow=" + TimeStampNow + 
                  ParentCallRecord.RecordingFile.ToFailedDeviceInfo() +
                  $",tsserver={ServerTimeEpochMs}" +
                  $",tsrtt={ServerRoundtripMs}";
        return arSttr;
    }
    
    public string NewToArString()
    {
        // Here the separators come before each field, so no field ends with a trailing comma.
        var arSttr = new StringBuilder($"cr={Cr},crEvent={CrEvent},crActive={_micOnUsers},users={_users}");
        
        if (!string.IsNullOrEmpty(_crReason))
        {
            arSttr.Append($",crReason={_crReason}");
        }
        if (!string.IsNullOrEmpty(_startAction))
        {
            arSttr.Append($",startAction={_startAction}");
        }
        if (!string.IsNullOrEmpty(_stopAction))
        {
            arSttr.Append($",stopReason={_stopAction}");
        }
        
        arSttr.Append($",iface={ParentCallRecord.Device.ToiFace()}");
        if (!string.IsNullOrEmpty(ParentCallRecord.RecordingFile))
        {
            arSttr.Append($",file={ParentCallRecord.RecordingFile}");
            if (OpusVad)
            {
                arSttr.Append($",ext=opus");
            }
        }
        if (ParentCallRecord.RecordingChannelizedMode == RecordingChannelizedMode.Channelized)
        {
            arSttr.Append($",multiChannelRecording=true");
        }
            
        var recordingOption = ParentCallRecord.IsRecorded ? "1" : "0";
        
        arSttr.Append($",ucID={ParentCallRecord.ParentCall.Ucid}");
        arSttr.Append($",usID={ParentCallRecord.ParentCall.UsID}");
        arSttr.Append($",vcID={ParentCallRecord.ParentCall.VcId}");
        arSttr.Append($",vcInst={ParentCallRecord.ParentCall.VcInst}");
        arSttr.Append($",rOpt={recordingOption}");
        arSttr.Append($",ver={ParentCallRecord.ParentCall.Ver}");
        arSttr.Append($",utcOffset={TimeZoneInfo.Local.GetUtcOffset(DateTime.Now)}");
            
        arSttr.Append($",audioDeviceFailure={(DeviceFailureFlag.MatchesDevice(ParentCallRecord.Device) ? "true" : "false")}");
        arSttr.Append($",ts={ParentCallRecord.TimeStamp}");
        arSttr.Append($",tsnow={TimeStampNow}{ParentCallRecord.RecordingFile.ToFailedDeviceInfo()}");
        arSttr.Append($",tsserver={ServerTimeEpochMs}");
        arSttr.Append($",tsrtt={ServerRoundtripMs}");
        
        return arSttr.ToString();
    }
}
