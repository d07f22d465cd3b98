/*
 * Builds the text of a shout-down compliance activity record as comma-separated key=value pairs.
 * The constructor hands the base class the event, the timestamps, the server timing,
 * CallRecordType.Shoutdown and the fixed labels "crSPK" and "ptt". It keeps the reason, the start
 * and stop actions, the user list and the mic-on user list for itself. ToArString and
 * NewToArString each join these values with data read at call time from the parent call record and
 * its parent call. They write the same keys in the same order: ToArString ends each piece with a
 * comma, and NewToArString starts each appended piece with a comma.
 */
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

public class ShoutDownComplianceActivityRecord : ComplianceActivityRecordBase<ShoutDownComplianceRequest, ShoutDownState>
{
    /// <summary>
    /// Reason, start action and stop action are written only when non-empty, while users and mic-on
    /// users are always written, even when null or empty.
    /// </summary>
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
        // rOpt is "1" for a recorded call and "0" otherwise.
        string recordingOption = ParentCallRecord.IsRecorded ? "1" : "0";
        // The opus suffix is only added to the file piece, so ext=opus never appears when there is
        // no recording file.
        string opusVad = OpusVad ? "ext=opus," : "";
        string file = string.IsNullOrEmpty(ParentCallRecord.RecordingFile)
            ? ""
            : $"file={ParentCallRecord.RecordingFile}," + opusVad;
        // Reads "true" when the device failure flag matches this call's device, and ends with a
        // comma so the next key can follow directly.
        string isFailedAudioDevice = $"audioDeviceFailure={(DeviceFailureFlag.MatchesDevice(ParentCallRecord.Device) ? "true" : "false")}" + ",";
        // The UTC offset comes from the local time zone at the moment the string is built, so the
        // same call gives a different value across a daylight-saving change. For example, a
        // machine at UTC+2 writes utcOffset=02:00:00.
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
        
        // Every piece ends in its own comma, so the record starts as
        // "cr=…,crEvent=…,crActive=…,users=…," before the optional keys.
        string arString = "cr=" + Cr + "," +
                        "crEvent=" + CrEvent + ",";
        arString += $"crActive={_micOnUsers},";
        arString += $"users={_users},";
        if (!string.IsNullOrEmpty(_crReason))
        {
            arString += $"crReason={_crReason},";
        }
        if (!string.IsNullOrEmpty(_startAction))
        {
            arString += $"startAction={_startAction},";
        }
        if (!string.IsNullOrEmpty(_stopAction))
        {
            // The stop action is written under the key stopReason.
            arString += $"stopReason={_stopAction},";
        }
        // Whatever ToFailedDeviceInfo returns is attached directly to the tsnow value, with no
        // separator added here.
        arString += $"iface={C9AudioRecDeviceTypeExtensions.ToiFace(ParentCallRecord.Device)}," +
                  file + multiChannelRecording + marker +
                  "," + isFailedAudioDevice +
                  "ts=" + ParentCallRecord.TimeStamp +
                  ",tsnow=" + TimeStampNow + 
                  ParentCallRecord.RecordingFile.ToFailedDeviceInfo() +
                  $",tsserver={ServerTimeEpochMs}" +
                  $",tsrtt={ServerRoundtripMs}";
        return arString;
    }
    
    public string NewToArString()
    {
        // The first four keys go in together, and each later piece brings its own leading comma,
        // so the result never ends with a stray comma.
        var arString = new StringBuilder($"cr={Cr},crEvent={CrEvent},crActive={_micOnUsers},users={_users}");
        
        if (!string.IsNullOrEmpty(_crReason))
        {
            arString.Append($",crReason={_crReason}");
        }
        if (!string.IsNullOrEmpty(_startAction))
        {
            arString.Append($",startAction={_startAction}");
        }
        if (!string.IsNullOrEmpty(_stopAction))
        {
            arString.Append($",stopReason={_stopAction}");
        }
        
        arString.Append($",iface={ParentCallRecord.Device.ToiFace()}");
        // File and ext=opus appear only when there is a recording file, as in ToArString.
        if (!string.IsNullOrEmpty(ParentCallRecord.RecordingFile))
        {
            arString.Append($",file={ParentCallRecord.RecordingFile}");
            if (OpusVad)
            {
                arString.Append($",ext=opus");
            }
        }
        if (ParentCallRecord.RecordingChannelizedMode == RecordingChannelizedMode.Channelized)
        {
            arString.Append($",multiChannelRecording=true");
        }
            
        var recordingOption = ParentCallRecord.IsRecorded ? "1" : "0";
        
        arString.Append($",ucID={ParentCallRecord.ParentCall.Ucid}");
        arString.Append($",usID={ParentCallRecord.ParentCall.UsID}");
        arString.Append($",vcID={ParentCallRecord.ParentCall.VcId}");
        arString.Append($",vcInst={ParentCallRecord.ParentCall.VcInst}");
        arString.Append($",rOpt={recordingOption}");
        arString.Append($",ver={ParentCallRecord.ParentCall.Ver}");
        // The offset is computed from local time at build time, as in ToArString.
        arString.Append($",utcOffset={TimeZoneInfo.Local.GetUtcOffset(DateTime.Now)}");
            
        arString.Append($",audioDeviceFailure={(DeviceFailureFlag.MatchesDevice(ParentCallRecord.Device) ? "true" : "false")}");
        arString.Append($",ts={ParentCallRecord.TimeStamp}");
        // The failed-device text is attached directly after the tsnow value, as in ToArString.
        arString.Append($",tsnow={TimeStampNow}{ParentCallRecord.RecordingFile.ToFailedDeviceInfo()}");
        arString.Append($",tsserver={ServerTimeEpochMs}");
        arString.Append($",tsrtt={ServerRoundtripMs}");
        
        return arString.ToString();
    }
}
