/*
 * Forwards the compliance log-on to two compliance services supplied through the constructor, one
 * typed for shout-down requests and state and one for intercom. LogOn calls the shout-down service
 * first and then the intercom one, so if the first throws, the second is never reached.
 */
using C9CallTypes.Intercom.Compliance;
using C9CallTypes.ShoutDown.Compliance;
using DrameNix.Common.Compliance;
using C9StateMachine;

namespace QuabeVia.Compliance
{
    public class ComplianceManager : IComplianceManager
    {
        private readonly IComplianceService<ShoutDownComplianceRequest, ShoutDownState> _shoutDownComplianceService;
        private readonly IComplianceService<IntercomComplianceRequest, IntercomState> _intercomComplianceService;

        public ComplianceManager(IComplianceService<ShoutDownComplianceRequest, ShoutDownState> shoutDownComplianceService,
            IComplianceService<IntercomComplianceRequest, IntercomState> intercomComplianceService)
        {
            _shoutDownComplianceService = shoutDownComplianceService;
            _intercomComplianceService = intercomComplianceService;
        }

        public void LogOn()
        {
            _shoutDownComplianceService.LogOn();
            _intercomComplianceService.LogOn();
        }
    }
}
