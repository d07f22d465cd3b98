/*
 * Lets handlers be called with an untyped message: the object overload of Execute checks the
 * runtime type against T and dispatches to the typed abstract Execute.
 */
using System;
using System.Threading;
using C9RemoteContracts;

namespace DrameNix.Common.Components.RemoteControl.MessageHandlers
{
    public abstract class RemoteMessageHandlerBase<T> : IRemoteMessageHandler<T>
    {
        public abstract void Execute(T remoteEventReceived, CancellationToken ct);
        public Type GetUnderlyingType() => typeof(T);
        public bool CanHandle(object arg) => arg is T;
        public void Execute(object remoteMessageReceived, CancellationToken ct)
        {
            // A message of another type, or null, is dropped silently.
            if (!CanHandle(remoteMessageReceived))
            {
                return;
            }
            
            Execute((T)remoteMessageReceived, ct);
        }
    }
}
