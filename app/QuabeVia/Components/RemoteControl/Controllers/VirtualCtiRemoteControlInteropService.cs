/*
 * Relays virtual-CTI events to every registered listener. Registering the same listener twice is
 * ignored. Each event method calls the listeners in the order they were registered, passing its
 * arguments through unchanged, and does nothing when no listener is registered.
 */
using System.Collections.Generic;
using DrariRia.Dto;

namespace QuabeVia.Components.RemoteControl.Controllers
{
    public class VirtualCtiRemoteControlInteropService : IVirtualCtiRemoteControlInteropService
    {
        /// <summary>
        /// The list is the only state. Because of the Contains check in RegisterListener, each
        /// listener appears at most once, so an event reaches it once.
        /// </summary>
        private readonly IList<IVirtualCtiRemoteControlListener> _listeners =  new List<IVirtualCtiRemoteControlListener>();
        
        public void RegisterListener(IVirtualCtiRemoteControlListener listener)
        {
            if (!_listeners.Contains(listener))
                _listeners.Add(listener);
        }

        /// <summary>
        /// Removing a listener that was never registered does nothing.
        /// </summary>
        public void UnRegisterListener(IVirtualCtiRemoteControlListener listener)
        {
            if (_listeners.Contains(listener))
                _listeners.Remove(listener);
        }

        /// <summary>
        /// Each event method below repeats the same pattern, calling every listener in registration
        /// order with the same arguments.
        /// </summary>
        public void AddIncomingMessage(object message)
        {
            foreach (var listener in _listeners)
            {
                listener.AddIncomingMessage(message);
            }
        }

        public void ActiveStatusMessageAction(ActiveStatus activeStatus)
        {
            foreach (var listener in _listeners)
            {
                listener.ActiveStatusMessageAction(activeStatus);
            }
        }

        public void InitiateCall(string c9RefNum, bool privacyOn)
        {
            foreach (var listener in _listeners)
            {
                listener.InitiateCall(c9RefNum, privacyOn);
            }
        }

        public void ReleaseCall(string c9RefNum)
        {
            foreach (var listener in _listeners)
            {
                listener.ReleaseCall(c9RefNum);
            }
        }

        public void AddStatusMessage<T>(string c9RefNumber, T message) where T : class
        {
            foreach (var listener in _listeners)
            {
                listener.AddStatusMessage(c9RefNumber, message);
            }
        }
    }
}
