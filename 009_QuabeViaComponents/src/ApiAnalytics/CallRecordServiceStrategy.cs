/*
 * Chooses which call record service handles a record type. The five services are resolved once at
 * construction from the container, keyed by enum name. GetStrategy then maps each type onto one of
 * them. The choice for Cdt depends on the activity records passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrameNix.Common.Models;
using DrameNix.Contracts;
using C9Logging.Contracts;

namespace QuabeVia.Components.ApiAnalytics
{
  

    public class CallRecordServiceStrategy : ICallRecordServiceStrategy
    {
        private readonly ILogService _logService;
        private readonly ICallRecordService _pbxCallRecordService;
        private readonly ICallRecordService _shoutdownRingdownCallRecordService;
        private readonly ICallRecordService _intercomCallRecordService;
        private readonly ICallRecordService _hootCallRecordService;
        private readonly ICallRecordService _cdtCallRecordService;

        public CallRecordServiceStrategy(ILogService logService,
            Prism.Ioc.IContainerProvider container
            )
        {
            _logService = logService;
            // Registration keys are the enum names, e.g. "Pbx", so each service must be registered
            // under that exact name.
            _pbxCallRecordService = container.Resolve<ICallRecordService>(CallRecordType.Pbx.ToString());
            _shoutdownRingdownCallRecordService = container.Resolve<ICallRecordService>(CallRecordType.Shoutdown.ToString());
            _intercomCallRecordService = container.Resolve<ICallRecordService>(CallRecordType.Intercom.ToString());
            _hootCallRecordService = container.Resolve<ICallRecordService>(CallRecordType.Hoot.ToString());
            _cdtCallRecordService = container.Resolve<ICallRecordService>(CallRecordType.Cdt.ToString());
        }

        /// <summary>
        /// Returns the service for the type, and Ringdown and Shoutdown share one service. A type
        /// without a case is logged and thrown as NotImplementedException instead of returning
        /// null.
        /// </summary>
        public ICallRecordService GetStrategy(CallRecordType callRecordType, List<UniversalActivityRecord> uars)
        {
            ICallRecordService callRecordService;
            switch (callRecordType)
            {
                case CallRecordType.Pbx:
                    callRecordService = _pbxCallRecordService;
                    break;
                case CallRecordType.Ringdown:
                case CallRecordType.Shoutdown:
                    callRecordService = _shoutdownRingdownCallRecordService;
                    break;

                case CallRecordType.Hoot:
                    callRecordService = _hootCallRecordService;
                    break;
                case CallRecordType.Intercom:
                    callRecordService = _intercomCallRecordService;
                    break;
                // Cdt goes to the PBX service when any activity record's CrType equals "pbx",
                // ignoring case. Here uars must be non-null, and a record whose CrType is null
                // would throw on ToLower.
                case CallRecordType.Cdt:
                    // PBX Conference Call
                    if (uars.Any(p => string.Equals(p.CrType.ToLower(), CallRecordType.Pbx.ToString().ToLower())))
                    {
                        // Use the same flow as PBX, as all monitored devices are using the same conference call.
                        // We won't be generating an extra SIP session to handle the UUI's.
                        callRecordService = _pbxCallRecordService;
                    }
                    else
                    {
                        // Standard flow, sessions are separated per UUI
                        callRecordService = _cdtCallRecordService;
                    }

                    break;
                default:
                    _logService.Error($"Undefined CallRecordType for {callRecordType}");
                    throw new NotImplementedException($"CallRecord service not defined for {callRecordType}");
            }

            return callRecordService;
        }
    }
}
