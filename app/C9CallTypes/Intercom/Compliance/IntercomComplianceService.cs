/*
 * Starts a new IntercomComplianceCall for the given call id only when the previous state was
 * neither ringing nor busy and the current state is ringing or busy.
 */
using C9CallTypes.Intercom.Compliance;
using DrameNix.Common.Compliance;
using C9StateMachine;

namespace C9CallTypes.Intercom.Compliance
{
	public class IntercomComplianceService : ComplianceServiceBase<IntercomComplianceRequest, IntercomState>
	{
		protected override IComplianceCall<IntercomComplianceRequest, IntercomState> CreateCall(IntercomComplianceRequest request, string ucid)
		{
			return new IntercomComplianceCall(ucid, request);
		}

		protected override bool ShouldCreateCall(IntercomComplianceRequest request)
		{
			return request.PreviousState.IsRinging() == false && request.PreviousState.IsBusy() == false && (request.CurrentState.IsRinging() || request.CurrentState.IsBusy());
		}
	}
}
