using System.Linq;
using C9CallTypes.Intercom.Compliance;
using DrameNix.Common.Compliance;
using C9StateMachine;

namespace C9CallTypes.Intercom.Compliance
{
	/// <summary>
	/// Compliance call for a single intercom line; it owns the call records and decides when one
	/// starts or ends.
	/// </summary>
	public class IntercomComplianceCall : ComplianceCallBase<IntercomComplianceRequest, IntercomState>
	{
		public IntercomComplianceCall(string ucId, IntercomComplianceRequest request)
			: base(ucId, request.VcId, request.VcInstId, request.UsID, request.Version, request.OpusVad, request.C9ReferenceNumber)
		{
		}

		/// <summary>
		/// The checks run in order, so a missing call record or activity record is reported before
		/// any logoff or unsubscribe reason.
		/// </summary>
		public override ComplianceForceTerminationReason ShouldForceTerminate(IntercomComplianceRequest request)
		{
			// There shouldn't ever be more than one call record as this class is for a single call
			var callRecord = ComplianceCallRecords.LastOrDefault();

			// There shouldn't ever be the case where call records aren't created on session start
			if (callRecord == null)
			{
				return ComplianceForceTerminationReason.NoCallRecord;
			}

			// There should always have at least one activity record at this point
			if (callRecord.ActivityRecords.Any() == false)
			{
				return ComplianceForceTerminationReason.EmptyCallRecord;
			}

			if (request.ComplianceRequestReason == ComplianceRequestReason.LogOff)
			{
				return ComplianceForceTerminationReason.TerminateAsLoggingOff;
			}

			if (request.ComplianceRequestReason == ComplianceRequestReason.Unsubscribe)
			{
				return ComplianceForceTerminationReason.TerminateAsUnsubscribe;
			}

			return ComplianceForceTerminationReason.None;
		}

		protected override IComplianceCallRecord<IntercomComplianceRequest, IntercomState> CreateCallRecord(IntercomComplianceRequest request, string timeStamp)
		{
			return new IntercomComplianceCallRecord(this, request, timeStamp);
		}

		protected override bool ShouldCreateCallRecord(IntercomComplianceRequest request)
		{
			var lastCallRecord = ComplianceCallRecords.LastOrDefault();
			// A record is never created on logoff. Otherwise one opens when leaving non-busy for
			// ringing or busy, or when a ring is answered after the last record already ended.
			return request.ComplianceRequestReason != ComplianceRequestReason.LogOff &&
				((request.PreviousState.IsNonBusy() && (request.CurrentState.IsRinging() || request.CurrentState.IsBusy())) ||
					(lastCallRecord != null && lastCallRecord.IsEnded && request.PreviousState.IsRinging() && request.CurrentState.IsBusy()));
		}

		protected override bool ShouldEndCall(IntercomComplianceRequest request)
		{
			// Only a ring that drops back to non-busy ends the call here.
			return request.PreviousState.IsRinging() && request.CurrentState.IsNonBusy();
		}
	}
}
