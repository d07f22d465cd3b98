// Stands in for the retry of a sent remote message that the remote control's broadcasters keep,
// written as the CTI socket's own MessageRetry does it: attempts count from 1, each retry waits
// one second more than the last and sends the message again on the link's queue, and at the
// given number of attempts, or once stopped, it retries no more.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace C9RemoteContracts
{
    public interface IMessageRetry<T>
    {
        T Message { get; }

        bool StartRetry();

        void StopRetry();
    }

    public class MessageRetry<T> : IMessageRetry<T>
    {
        private readonly IRemoteControllerSend<T> _sender;
        private readonly IRemoteMessageBroadcaster _broadcaster;
        private readonly int _maxRetryAttempt;
        private int _retryAttempt = 1;
        private CancellationTokenSource _tokenSource = new CancellationTokenSource();

        public MessageRetry(T message, IRemoteControllerSend<T> sender, IRemoteMessageBroadcaster broadcaster, int maxRetryAttempt)
        {
            Message = message;
            _sender = sender;
            _broadcaster = broadcaster;
            _maxRetryAttempt = maxRetryAttempt;
        }

        public T Message { get; }

        public bool StartRetry()
        {
            if (_retryAttempt == _maxRetryAttempt)
            {
                StopRetry();
                return false;
            }

            if (_tokenSource == null || _tokenSource.IsCancellationRequested)
            {
                return false;
            }

            Task.Delay(TimeSpan.FromSeconds(_retryAttempt++), _tokenSource.Token).ContinueWith(t =>
            {
                if (!t.IsCanceled)
                    _sender.SendMessageOnQueue(_broadcaster, Message);
            });
            return true;
        }

        public void StopRetry()
        {
            _tokenSource?.Cancel();
            _tokenSource?.Dispose();
            _tokenSource = null;
        }
    }
}
