/*
 * Builds the comma-separated key=value text of a dynamic intercom compliance activity record. It
 * reads the request's reference number, the socket sessions' user lists, and the parent call
 * record's device, recording, call ids and timestamps. The base class gets the fixed record tag
 * "crDICM" and every other constructor argument unchanged.
 */
using C9CallTypes.Intercom.Compliance;
using DrameNix.Common;
using DrameNix.Common.Compliance;
using DrameNix.Common.Extensions;
using C9StateMachine;
using System;
using System.Linq;
using System.Text;
using MineTra.Components.Gateway;
using MineTra.Contracts.Gateway.Models;

namespace C9CallTypes.Intercom.Compliance
{
    public class DynamicIntercomComplianceActivityRecord : IntercomComplianceActivityRecord
    {
        public DynamicIntercomComplianceActivityRecord(IComplianceCallRecord<IntercomComplianceRequest, IntercomState> parentCallRecord, DynamicIntercomComplianceRequest request, string cr, string crEvent, string timeStampNow, long serverTimeEpoch, long serverRoundtrip)
            : base(parentCallRecord, request, "crDICM", cr, crEvent, timeStampNow, serverTimeEpoch, serverRoundtrip)
        {

        }

        /// <summary>
        /// Fields are appended in a fixed order, each prefixed by a comma except the leading cr;
        /// every value is written as is, with no escaping.
        /// </summary>
        public override string ToArString()
        {
            StringBuilder requestValue = new StringBuilder("cr=" + Cr + ",crEvent=" + CrEvent);

            requestValue.Append(",vcName=" + Request.C9ReferenceNumber);
            // With no socket object the null-conditional yields null, and concatenating null gives
            // an empty value, so the keys "crActive=" and "users=" are still written.
            requestValue.Append(",crActive=" + SocketObject?.Sessions.GetActiveUsersString());
            requestValue.Append(",users=" + SocketObject?.Sessions.GetOnlineUsersString());
            requestValue.Append($",iface={ParentCallRecord.Device.ToiFace()}");

            // The file and ext keys appear only for a non-empty recording file, and ext=opus only
            // when OpusVad is also set.
            if (!string.IsNullOrEmpty(ParentCallRecord.RecordingFile))
            {
                requestValue.Append(",file=" + ParentCallRecord.RecordingFile);

                if (OpusVad)
                {
                    requestValue.Append(",ext=opus");
                }
            }

            if (ParentCallRecord.RecordingChannelizedMode == MineTra.Contracts.RecordingChannelizedMode.MultiChannel)
            {
                requestValue.Append(",multiChannelRecording=true");
            }

            // The recorded flag is written later as rOpt, "1" for recorded and "0" otherwise.
            var recorded = ParentCallRecord.IsRecorded ? "1" : "0";
            requestValue.Append(",ucID=" + ParentCallRecord.ParentCall.Ucid);
            requestValue.Append(",usID=" + ParentCallRecord.ParentCall.UsID);
            requestValue.Append(",vcID=" + ParentCallRecord.ParentCall.VcId);
            requestValue.Append(",vcInst=" + ParentCallRecord.ParentCall.VcInst);

            requestValue.Append(",rOpt=" + recorded);
            requestValue.Append(",ver=" + ParentCallRecord.ParentCall.Ver);

            // The local offset is written as a TimeSpan, so a zone five hours behind UTC gives
            // "utcOffset=-05:00:00".
            requestValue.Append($",utcOffset={TimeZoneInfo.Local.GetUtcOffset(DateTime.Now)}");
            requestValue.Append(",audioDeviceFailure=" + (DeviceFailureFlag.MatchesDevice(ParentCallRecord.Device) ? "true" : "false"));
            requestValue.Append(",ts=" + ParentCallRecord.TimeStamp);
            // The failed-device text built from the recording file is appended right after the
            // tsnow value, with no separator added here.
            requestValue.Append(",tsnow=" + TimeStampNow + ParentCallRecord.RecordingFile.ToFailedDeviceInfo());
            requestValue.Append($",tsserver={ServerTimeEpochMs}");
            requestValue.Append($",tsrtt={ServerRoundtripMs}");

            return requestValue.ToString();
        }
    }
}
