/*
 * Produces the text form of one intercom compliance activity record as a comma separated list of
 * key=value pairs. The values come from this record's own cr, event and timing values, the parent
 * call record (device, recording file, mode, recorded flag, timestamp) and the parent call's
 * identifiers. The two constructors differ only in the record type; the shorter one uses "crICM".
 */
using System.Linq;
using System.Text;
using C9CallTypes.Intercom.Compliance;
using MineTra.Components.Gateway;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.Compliance;
using DrameNix.Common.Extensions;
using DrameNix.Common.Models;
using C9StateMachine;

namespace C9CallTypes.Intercom.Compliance
{
	public class IntercomComplianceActivityRecord : ComplianceActivityRecordBase<IntercomComplianceRequest, IntercomState>
	{
		/// <summary>
		/// Taken from the request when the record is built, so the user lists in the text show the
		/// sessions at that moment rather than at output time.
		/// </summary>
		protected readonly SocketObject SocketObject;

		public IntercomComplianceActivityRecord(IComplianceCallRecord<IntercomComplianceRequest, IntercomState> parentCallRecord, IntercomComplianceRequest request, string arType, string cr, string crEvent, string timeStampNow, long serverTimeEpoch, long serverRoundtrip)
			: base(parentCallRecord, request, CallRecordType.Intercom, arType, cr, crEvent, timeStampNow, serverTimeEpoch, serverRoundtrip)
		{
			SocketObject = request.CurrentSocketObject;
		}

		public IntercomComplianceActivityRecord(IComplianceCallRecord<IntercomComplianceRequest, IntercomState> parentCallRecord, IntercomComplianceRequest request, string cr, string crEvent, string timeStampNow, long serverTimeEpoch, long serverRoundtrip)
			: this(parentCallRecord, request, "crICM", cr, crEvent, timeStampNow, serverTimeEpoch, serverRoundtrip)
		{
		}

		public override string ToArString()
		{
			StringBuilder parts = new StringBuilder("cr=" + Cr + ",crEvent=" + CrEvent);
			
			// If no socket object was captured, the null result concatenates as empty text, giving
			// "crActive=" with no value; the same holds for "users=".
			parts.Append(",crActive=" + SocketObject?.Sessions.GetActiveUsersString());
			
			parts.Append(",users=" + SocketObject?.Sessions.GetOnlineUsersString());

			parts.Append(string.Format(",iface={0}", ParentCallRecord.Device.ToiFace()));

			// The file and ext pairs appear only when a recording file is set, and ext=opus also
			// needs OpusVad, so "ext" never appears without "file".
			if (string.IsNullOrEmpty(ParentCallRecord.RecordingFile) == false)
			{
				parts.Append(",file=" + ParentCallRecord.RecordingFile);

				if (OpusVad)
				{
					parts.Append(",ext=opus");
				}
			}

			if (ParentCallRecord.RecordingChannelizedMode == RecordingChannelizedMode.MultiChannel)
			{
				parts.Append(",multiChannelRecording=true");
			}

			// The recorded flag is written as 1 or 0, for example ",rOpt=1" for a recorded call.
			var rOpt = ParentCallRecord.IsRecorded ? "1" : "0";
			parts.Append(",ucID=" + ParentCallRecord.ParentCall.Ucid);
			parts.Append(",usID=" + ParentCallRecord.ParentCall.UsID);
			parts.Append(",vcID=" + ParentCallRecord.ParentCall.VcId);
			parts.Append(",vcInst=" + ParentCallRecord.ParentCall.VcInst);
			parts.Append(",rOpt=" + rOpt);
			parts.Append(",ver=" + ParentCallRecord.ParentCall.Ver);
			// The offset is that of the local machine's time zone at the moment the text is built,
			// not at the time of the event.
			parts.Append(string.Format(",utcOffset={0}", System.TimeZoneInfo.Local.GetUtcOffset(System.DateTime.Now)));
			parts.Append(",audioDeviceFailure=" + (DeviceFailureFlag.MatchesDevice(ParentCallRecord.Device) ? "true" : "false"));
			parts.Append(",ts=" + ParentCallRecord.TimeStamp);

			// Whatever ToFailedDeviceInfo returns for the recording file is appended straight
			// after the tsnow value, with no comma added here.
			parts.Append(",tsnow=" + this.TimeStampNow + ParentCallRecord.RecordingFile.ToFailedDeviceInfo());

			parts.Append(string.Format(",tsserver={0}", ServerTimeEpochMs));
			parts.Append(string.Format(",tsrtt={0}", ServerRoundtripMs));

			return parts.ToString();
		}
	}
}
