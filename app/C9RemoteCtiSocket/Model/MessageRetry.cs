/*
 * Tracks one outgoing message and its resend schedule: the message kind fixes how many attempts
 * are allowed, StartRetry waits a growing delay and then asks the controller to resend through
 * RetryProcess, and StopRetry cancels any pending wait.
 */
using DrariRia.Dto;
using C9RemoteContracts;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace C9RemoteCtiSocket.Model
{
    public class MessageRetry : IMessageRetry
    {
        private readonly ICtiRemoteController _ctiRemoteController;
        private CancellationTokenSource _tokenSource;

        public MessageRetry(OutgoingMessage message, ICtiRemoteController ctiRemoteController)
        {
            _ctiRemoteController = ctiRemoteController;
            Message = message;
            if (message.CallStatus != null)
            {
                RetryMessageType = RetryMessageType.CallStatus;
                MaxRetryAttempt = 5;
            }
            else if (message.Reject != null)
            {
                RetryMessageType = RetryMessageType.Rejection;
                MaxRetryAttempt = 2;
            }
            else if (message.ActiveStatus != null)
            {
                RetryMessageType = RetryMessageType.StatusSnapshot;
                MaxRetryAttempt = 5;
            }
            else
                throw new InvalidDataException("Invalid outgoing message");

            // Attempts count the first send: StartRetry refuses once RetryAttempt reaches
            // MaxRetryAttempt, so CallStatus and ActiveStatus get four resends and Reject gets
            // one.
            RetryAttempt = 1;
            _tokenSource = new CancellationTokenSource();
        }

        public RetryMessageType RetryMessageType { get; }
        public OutgoingMessage Message { get; }
        public int RetryInterval => 1;   //In seconds
        public int RetryAttempt { get; private set; }
        public int MaxRetryAttempt { get; }

        public bool StartRetry()
        {
            if (RetryAttempt == MaxRetryAttempt)
            {
                StopRetry();
                return false;
            }

            if (_tokenSource == null || _tokenSource.IsCancellationRequested)
            {
                return false;
            }
            // The delay grows linearly: for CallStatus the waits are 1, 2, 3 and 4 seconds.
            // ContinueWith also runs when the delay is cancelled, so RetryProcess can still be
            // called after StopRetry; the adapter ignores entries no longer in its list.
            Task.Delay(TimeSpan.FromSeconds(RetryAttempt++ * RetryInterval), _tokenSource.Token).ContinueWith(_ =>
            {
                _ctiRemoteController.RetryProcess(this);
            });
            return true;
        }

        /// <summary>
        /// Repeated calls do nothing more, and StartRetry returns false from then on because the
        /// token source is null.
        /// </summary>
        public void StopRetry()
        {
            _tokenSource?.Cancel();
            _tokenSource?.Dispose();
            _tokenSource = null;
        }
    }
}
