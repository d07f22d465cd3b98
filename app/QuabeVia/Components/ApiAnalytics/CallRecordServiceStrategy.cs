/*
 * Chooses which call record service handles a given call record type. The five services are
 * resolved from the container once, in the constructor, by names built from CallRecordType values,
 * and GetStrategy hands back one of these same instances on every call. Ringdown and Shoutdown
 * share one service, and CloudDialTone is routed by the activity records passed in. Any other type
 * is logged and throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C9Logging.Contracts;
using DrameNix.Common.Models;
using Prism.Ioc;
using ILogService = C9Logging.Contracts.ILogService;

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

        public CallRecordServiceStrategy(ILogService logService, IContainerProvider container)
        {
            _logService = logService;
            // Each registration is looked up by the enum name as a string, such as "Clicktocall".
            _pbxCallRecordService = container.Resolve<ICallRecordService>(CallRecordType.Clicktocall.ToString());
            _shoutdownRingdownCallRecordService = container.Resolve<ICallRecordService>(CallRecordType.Shoutdown.ToString());
            _intercomCallRecordService = container.Resolve<ICallRecordService>(CallRecordType.Intercom.ToString());
            _hootCallRecordService = container.Resolve<ICallRecordService>(CallRecordType.LargeHoot.ToString());
            _cdtCallRecordService = container.Resolve<ICallRecordService>(CallRecordType.CloudDialTone.ToString());
        }

        public ICallRecordService GetStrategy(CallRecordType callRecordType, List<UniversalActivityRecord> uars)
        {
            ICallRecordService callRecordService;
            switch (callRecordType)
            {
                case CallRecordType.Clicktocall:
                    callRecordService = _pbxCallRecordService;
                    break;
                // Ringdown has no registration of its own and falls through to the Shoutdown
                // service.
                case CallRecordType.Ringdown:
                case CallRecordType.Shoutdown:
                    callRecordService = _shoutdownRingdownCallRecordService;
                    break;
                case CallRecordType.LargeHoot:
                    callRecordService = _hootCallRecordService;
                    break;
                case CallRecordType.Intercom:
                    callRecordService = _intercomCallRecordService;
                    break;
                case CallRecordType.CloudDialTone:
                    // A CloudDialTone call goes to the click-to-call service when any activity
                    // record's CrType equals "clicktocall" ignoring case; for example, CrTypes
                    // ["CloudDialTone", "ClickToCall"] select the click-to-call service, while an
                    // empty list selects the cloud dial tone service.
                    callRecordService = uars.Any(p =>
                        string.Equals(p.CrType.ToLower(), CallRecordType.Clicktocall.ToString().ToLower()))
                        ? _pbxCallRecordService
                        : _cdtCallRecordService;
                    break;
                // Undefined and every other unlisted type end here, so callers must handle the
                // exception.
                default:
                    _logService.Error($"Undefined CallRecordType for {callRecordType}");
                    throw new NotImplementedException($"CallRecord service not defined for {callRecordType}");
            }

            return callRecordService;
        }
    }
}
