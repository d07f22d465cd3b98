/*
 * Holds the plumbing shared by typed broadcasters. Untyped callers check CanSend, then
 * AppendToSendQueue and Prepare cast to T and hand off to the subclass. ProcessSendResult matches
 * a send result to the pending retry for that outgoing message. Subclasses add retries in Prepare,
 * and this class removes them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuabeVia.Components.RemoteControl.MessageBroadcasters
{
    using C9RemoteContracts;
    using DrariRia.Dto;

    public abstract class RemoteMessageBroadcasterBase<T, TK> : IRemoteMessageBroadcaster<T, TK>
        where T : class
        where TK : class
    {
        protected readonly IRemoteControllerSend<OutgoingMessage> Sender;
        /// <summary>
        /// Entries stay until ProcessSendResult sees a success or a refused retry, or until a
        /// subclass removes them.
        /// </summary>
        protected readonly IList<IMessageRetry<TK>> RetryList = new List<IMessageRetry<TK>>();

        protected abstract void AppendToSendQueue(T remoteMessageToSend);
        public abstract TK Prepare(T message);

        protected RemoteMessageBroadcasterBase(IRemoteControllerSend<OutgoingMessage> sender)
        {
            Sender = sender;
        }

        /// <summary>
        /// The `is` test accepts subclasses of T and returns false for null, while the generic
        /// overload requires an exact type match.
        /// </summary>
        public bool CanSend(object arg) => arg is T;
        public bool CanSend<TV>() where TV : class => typeof(TV) == typeof(T);

        public bool AppendToSendQueue(object remoteEventToSend)
        {
            if (!CanSend(remoteEventToSend))
                return false;
            AppendToSendQueue((T)remoteEventToSend);
            return true;
        }

        public object Prepare(object message)
        {
            // There is no CanSend check here, so an argument of another type throws
            // InvalidCastException, while null passes through to the subclass.
            return Prepare((T)message);
        }
        
        public virtual void ProcessSendResult(bool sendSuccess, object outgoingMessage)
        {
            if (outgoingMessage is TK msg)
                ProcessSendResult(sendSuccess, msg);
        }

        public virtual void ProcessSendResult(bool sendSuccess, TK outgoingMessage)
        {
            // Matching uses Equals on TK, so unless TK overrides Equals, the outgoing message must
            // be the same instance Prepare created.
            var retry = RetryList.FirstOrDefault(r => r.Message.Equals(outgoingMessage));
            if (retry == null) return;
            // A failed send keeps the retry only while StartRetry returns true. A success, or a
            // failure that StartRetry refuses, stops the retry and removes it.
            if (!sendSuccess && retry.StartRetry()) return;
            retry.StopRetry();
            RetryList.Remove(retry);
        }
    }
}
