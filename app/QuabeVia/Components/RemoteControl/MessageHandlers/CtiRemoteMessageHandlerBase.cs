/*
 * Gives remote-control message handlers shared access to the button store, logging and the
 * call-starting strategies resolved from the container. Strategies are resolved once, in the
 * constructor, so handlers registered after construction are not seen.
 */
using System.Collections.Generic;
using System.Linq;
using C9CallTypes.CloudDialTone.RemoteControl;
using C9Logging.Contracts;
using MineTra.Contracts;
using C9RemoteContracts;
using DrameNix.Common.Components.RemoteControl.MessageHandlers;
using DrameNix.Common.DialPadState;
using DrameNix.Common.NetStandard;
using DrameNix.Common.RemoteControl;
using Google.Protobuf;
using Prism.Ioc;
using Unity;

namespace QuabeVia.Components.RemoteControl.MessageHandlers
{

    public abstract class CtiRemoteMessageHandlerBase<T> : RemoteMessageHandlerBase<T>
        where T : IMessage
    {
        protected readonly ILogService LogService;
        protected readonly IButtonStore ButtonStore;
        protected readonly IDictionary<CallType, IStandardRemoteHandler> StandardStrategies;
        protected readonly IDialToneRemoteHandler DialToneRemoteHandler;

        protected CtiRemoteMessageHandlerBase(IButtonStore buttonStore, IContainerProvider container, ILogService logService)
        {
            ButtonStore = buttonStore;
            LogService = logService;

            // Every IRemoteControlHandler that is also an IStandardRemoteHandler is keyed by its
            // CallType; two with the same CallType make ToDictionary throw and construction fail.
            StandardStrategies = container.GetContainer().ResolveAll<IRemoteControlHandler>()
                .OfType<IStandardRemoteHandler>()
                .ToDictionary(s => s.CallType, s => s);
            DialToneRemoteHandler = container.GetContainer().Resolve<IDialToneRemoteHandler>();
        }
    }
}
