/*
 * Builds the call well item for an audio device by asking several strategies, each created once in
 * the constructor, to interpret the current connections. GenerateCallWellItem runs the composite,
 * ring-down, intercom, PBX and cloud dial tone strategies in that order. It keeps a result only
 * when exactly one of them produced a non-null item. When none or several match, or any strategy
 * throws InvalidDataException, the static strategy builds the item from the current item and
 * device alone, without the connections.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MineTra.Contracts;
using DalbeDex.Common.Components.CallManager;
using DrameNix.Common.CallWell;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Contracts;
using QuabeVia.Components.Cdt;
using QuabeVia.Components.DialBoard.Button;
using QuabeVia.Components.Pbx;
using Prism.Ioc;
using C9Logging.Contracts;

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

        /// <summary>
        /// Every strategy gets the shared log service and task factory. The other dependencies go
        /// only to the strategies that take them, so the factory keeps no service references of its
        /// own.
        /// </summary>
        public CallWellStrategyFactory(ILogService logService, IDispatcherProvider dispatcherProvider, IPbxManager pbxManager, ICdtManager cdtManager, IDynamicIntercomService dynamicIntercomService, ICloudHubService cloudHubService, ITaskFactory taskFactory, IContainerProvider containerProvider, ISoftLoginService softLoginService, ICdtUnsupervisedConferenceManager unsupervisedConferenceManager)
        {
            _compositeStrategy = new CompositeCallWellStrategy(logService, dispatcherProvider, cloudHubService, taskFactory);
            _ringDownStrategy = new RingDownCallWellStrategy(logService, cloudHubService, taskFactory);
            _intercomStrategy = new IntercomCallWellStrategy(logService, cloudHubService, taskFactory, dynamicIntercomService, softLoginService);
            _clickToCallStrategy = new PbxCallWellStrategy(logService, pbxManager, taskFactory);
            _cdtStrategy = new CloudDialToneCallWellStrategy(logService, cdtManager, taskFactory, containerProvider, unsupervisedConferenceManager);
            _staticStrategy = new StaticCallWellStrategy(logService, cloudHubService, taskFactory);
        }

        public ICallWellItem GenerateCallWellItem(ICallWellItem currentCallWellItem, IList<IConnection> connections, AudioDeviceTarget device)
        {
            var callWellItems = new List<ICallWellItem>();

            try
            {
                // All five strategies are always called before any result is checked, so an
                // InvalidDataException from a later strategy discards a match already made by an
                // earlier one.
                callWellItems.Add(_compositeStrategy.Generate(currentCallWellItem, connections, device));
                callWellItems.Add(_ringDownStrategy.Generate(currentCallWellItem, connections, device));
                callWellItems.Add(_intercomStrategy.Generate(currentCallWellItem, connections, device));
                callWellItems.Add(_clickToCallStrategy.Generate(currentCallWellItem, connections, device));
                callWellItems.Add(_cdtStrategy.Generate(currentCallWellItem, connections, device));

                var notNullCallWellItems = callWellItems.Where(c => c != null).ToList();

                // For example, if the PBX and CDT strategies both return items the count is 2 and
                // the static item is used; a count of 0 also falls through to static.
                if (notNullCallWellItems.Count == 1)
                {
                    return notNullCallWellItems.First();
                }
            }
            catch (InvalidDataException)
            {
                // We will default to static
            }
            
            return _staticStrategy.Generate(currentCallWellItem, device);
        }
    }
}
