/*
 * Declares the contract for a remote controller that connects with a URL and auth token, sends
 * typed messages, and raises events for call and connection activity. Outgoing messages can be
 * handed to retry objects, which track attempts against a maximum and an interval and are tagged
 * by message kind.
 */
using DrariRia.Dto;
using C9RemoteContracts.Event;
using System;
using System.Net.WebSockets;
using System.Threading.Tasks;

namespace C9RemoteContracts
{
    public interface ICtiRemoteController
    {
        event EventHandler<InitiateCallEventArgs> InitiateCallEvent;
        event EventHandler<ConnectionStateEventArgs> ConnectionStateEvent;
        event EventHandler<ReleaseCallEventArgs> ReleaseCallEvent;
        event EventHandler<ActiveCallsRequestEventArgs> ActiveCallsRequestEvent;

        Task<bool> Connect(string url, string authToken);
        void SendMessage<T>(T message) where T : class;

        Task Close(WebSocketCloseStatus closeStatus);
        Task LogOff();            

        void RetryProcess(IMessageRetry retryMessage);
    }

    public interface IMessageRetry
    {
        bool StartRetry();
        void StopRetry();

        /// <summary>
        /// The interval's unit is not fixed by this contract, so implementations must agree on it.
        /// </summary>
        int RetryAttempt { get; }
        int MaxRetryAttempt { get; }
        int RetryInterval { get; }

        OutgoingMessage Message { get; }
        RetryMessageType RetryMessageType { get; }
    }

    public enum RetryMessageType
    {
        CallStatus,
        Rejection,
        StatusSnapshot
    }
}
