/*
 * Chooses the call well item to show for a device. It asks five call-type strategies (composite,
 * ring-down, intercom, PBX and cloud dial tone) to generate one and falls back to the static
 * strategy unless exactly one of them produced an item. All six strategies are built once in the
 * constructor and reused for every call.
 */
using C9CallTypes.CloudDialTone.CallWell;
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9CallTypes.Intercom.CallWell;
using C9CallTypes.Intercom.Contracts.Services;
using C9CallTypes.Pbx.CallWell;
using C9CallTypes.Pbx.Services.PbxServices;
using C9CallTypes.RingDown.CallWell;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DispatcherProvider;
using Prism.Ioc;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace QuabeVia.Components.CallWell
{
    public class CallWellStrategyFactory : ICallWellStrategyFactory
    {
        private readonly StaticCallWellStrategy _staticStrategy;
        private readonly CompositeCallWellStrategy _compositeStrategy;
        private readonly RingDownCallWellStrategy _ringDownStrategy;
        private readonly IntercomCallWellStrategy _intercomStrategy;
        private readonly PbxCallWellStrategy _clickToCallStrategy;
        private readonly CloudDialToneCallWellStrategy _cdtStrategy;

        public CallWellStrategyFactory(ILogService logService, IDispatcherProvider dispatcherProvider, IPbxManager pbxManager, ICdtManager cdtManager, 
            IDynamicIntercomService dynamicIntercomService, ICloudHubService cloudHubService, ITaskFactory taskFactory, IContainerProvider containerProvider, ISoftLoginService softLoginService, 
            ICdtUnsupervisedConferenceManager unsupervisedConferenceManager)
        {
            // Each strategy instance is created here and kept for the factory's lifetime, so any
            // state a strategy keeps carries over between calls.
            _compositeStrategy = new CompositeCallWellStrategy(logService, dispatcherProvider, cloudHubService, taskFactory);
            _ringDownStrategy = new RingDownCallWellStrategy(logService, cloudHubService, taskFactory);
            _intercomStrategy = new IntercomCallWellStrategy(logService, cloudHubService, taskFactory, dynamicIntercomService, softLoginService);
            _clickToCallStrategy = new PbxCallWellStrategy(logService, pbxManager, cloudHubService, taskFactory);
            _cdtStrategy = new CloudDialToneCallWellStrategy(logService, cdtManager, taskFactory, containerProvider, unsupervisedConferenceManager);
            _staticStrategy = new StaticCallWellStrategy(logService, cloudHubService, taskFactory);
        }

        /// <summary>
        /// Every strategy runs even after an earlier one has produced an item, because the count of
        /// non-null results decides the outcome. If only the ring-down strategy returns an item,
        /// that item is returned. If two strategies return items, or none do, the static strategy's
        /// item is returned instead.
        /// </summary>
        public ICallWellItem GenerateCallWellItem(ICallWellItem currentCallWellItem, IList<IConnection> connections, AudioDeviceTarget device)
        {
            List<ICallWellItem> items = new List<ICallWellItem>();
            try
            {
                items.Add(_compositeStrategy.Generate(currentCallWellItem, connections, device));
                items.Add(_ringDownStrategy.Generate(currentCallWellItem, connections, device));
                items.Add(_intercomStrategy.Generate(currentCallWellItem, connections, device));
                items.Add(_clickToCallStrategy.Generate(currentCallWellItem, connections, device));
                items.Add(_cdtStrategy.Generate(currentCallWellItem, connections, device));

                var currentItems = items.Where(c => c != null).ToList();
                if (currentItems.Count == 1)
                {
                    return currentItems.First();
                }
            }
            catch (InvalidDataException)
            {
            }

            return _staticStrategy.Generate(currentCallWellItem, device);
        }
    }
}
