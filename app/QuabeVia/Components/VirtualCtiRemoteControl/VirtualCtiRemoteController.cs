/*
 * Implements the remote-controller interface entirely through in-process events. Start,
 * InitiateCall and ReleaseCall raise request events that carry the reference number wrapped in
 * contract DTOs. SendMessage reports each outgoing message by raising the Sent event for its type.
 * Connect always yields false, Close and LogOff return completed tasks, and Stop and RetryProcess
 * do nothing.
 */
using System;
using System.Net.WebSockets;
using System.Threading.Tasks;
using DrariRia.Dto;
using C9RemoteContracts;
using C9RemoteContracts.Event;
using DrameNix.Common.Concurrency;

namespace QuabeVia.Components.VirtualCtiRemoteControl
{
    public class VirtualCtiRemoteController : IVirtualCtiRemoteController
    {
        public event EventHandler<SentRejectStatusMessageArgs> SentRejectMessageEvent;
        public event EventHandler<SentCallStatusMessageArgs> SentCallStatusMessageEvent;
        public event EventHandler<SentActiveStatusMessageEventArgs> SentActiveStatusMessageEvent;

        public void Start()
        {
            // Asks subscribers for the current active calls; with no subscriber the call has no
            // effect.
            ActiveCallsRequestEvent?.Invoke(this, new ActiveCallsRequestEventArgs());
        }

        public void Stop()
        {
        }

        public void InitiateCall(string c9RefNumber, bool privacyOn)
        {
            // Only the privacy flag and the reference number are filled in; every other field of
            // the DTOs keeps its default.
            InitiateCallEvent?.Invoke(this, new InitiateCallEventArgs
            {
                InitiateCall = new InitiateCall
                {
                    PrivacyOn = privacyOn,
                    ConnectionId = new ConnectionId
                    {
                        C9RefNumber = c9RefNumber
                    }
                }
            });
        }

        public void ReleaseCall(string c9RefNumber)
        {
            // Same shape as InitiateCall, without the privacy flag.
            ReleaseCallEvent?.Invoke(this, new ReleaseCallEventArgs()
            {
                ReleaseCall = new ReleaseCall
                {
                    ConnectionId = new ConnectionId
                    {
                        C9RefNumber = c9RefNumber
                    }
                }
            });
        }

        public event EventHandler<InitiateCallEventArgs> InitiateCallEvent;
        public event EventHandler<ConnectionStateEventArgs> ConnectionStateEvent;
        public event EventHandler<ReleaseCallEventArgs> ReleaseCallEvent;
        public event EventHandler<ActiveCallsRequestEventArgs> ActiveCallsRequestEvent;

        public Task<bool> Connect(string url, string authToken)
        {
            // Completes immediately with false, and no connection is made.
            return Task.FromResult(false);
        }

        public void SendMessage<T>(T message) where T : class
        {
            // Each check is separate and tests the runtime type; a null message, or one of any
            // other type, raises no event.
            if (message is CallStatus callStatus)
            {
                SentCallStatusMessageEvent?.Invoke(this, new SentCallStatusMessageArgs() { CallStatus = callStatus });
            }

            if (message is RejectMessage rejectMessage)
            {
                SentRejectMessageEvent?.Invoke(this, new SentRejectStatusMessageArgs() { RejectMessage = rejectMessage });
            }

            if (message is ActiveStatus activeStatus)
            {
                SentActiveStatusMessageEvent?.Invoke(this, new SentActiveStatusMessageEventArgs() { ActiveStatus = activeStatus });
            }
        }

        public Task Close(WebSocketCloseStatus closeStatus)
        {
            return TplTaskFactory.CompletedTask;
        }

        public Task LogOff()
        {
            return TplTaskFactory.CompletedTask;
        }

        public void RetryProcess(IMessageRetry retryMessage)
        {
        }
    }
}
