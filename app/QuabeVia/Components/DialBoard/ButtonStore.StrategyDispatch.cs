// Stands in for the button store's strategy dispatch (IButtonStore.OnConnectionStrategyInvoke), which
// no part holds: the request goes to the strategy registered for its StrategyType on the store's queue,
// and the result is handled as the store's own toggles and global release handle theirs.
using System;
using System.Linq;
using System.Threading.Tasks;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;

namespace QuabeVia.Components.DialBoard
{
    public partial class ButtonStore
    {
        public bool OnConnectionStrategyInvoke<T, TK>(IConnectionRequest<TK> request) where T : IConnection where TK : IConnectionResult<T>
        {
            if (!_strategies.TryGetValue(request.StrategyType, out var strategy))
            {
                _logService.Warn($"ButtonStore: no strategy for {request.StrategyType}.");
                return false;
            }

            Action execute = () =>
            {
                var identifier = Guid.NewGuid().ToString();
                _logService.Info(request.GenerateLog(identifier));
                var result = (TK)strategy.Execute(request);
                _logService.Info(result.GenerateLog(identifier));

                OnReleaseCall?.Invoke(result, false, false);
                request.ExecuteResult?.Invoke(result);
                request.PostExecution(result);

                if (!result.IgnoreClearPreSelection)
                {
                    _releasePreselection.OnNext(null);
                }

                if (!string.IsNullOrEmpty(result.NotificationMsg))
                {
                    _notificationService.Publish(result.NotificationMsg, NotificationLevel.Warning);
                }

                var registration = new ConnectionRegistrationResult
                {
                    ToConnect = result.ToConnect,
                    ToHold = result.ToHold,
                    DialPadResult = result.DialPadResult,
                    RefreshCallWell = result.RefreshCallWell,
                    ReleaseReason = result.ReleaseReason
                };
                foreach (var connection in result.ToRelease)
                {
                    registration.ToRelease.Add(connection);
                }

                foreach (var device in _connectionStore.GetAllUsedDevices())
                {
                    registration.DeviceInUse.Add(device.Key, device.Value);
                }

                CalculateFocusMode();
                CalculateUnsupervisedConference();
                SetCanToggleDeviceForShout();
                SetCanToggleDeviceForBoxOn();
                SetupDeviceInUse(registration);
                CalculateCallWell(registration);
                RefreshBroadcastGroupConnection(registration);
                RefreshIsAnyCdtExclusiveHold(registration);
                RefreshIsAnyPbxExclusiveHold(registration);
            };

            // A request that asks for it is awaited: the caller goes on only once the queue has run it,
            // whether its handlers finished or threw (the queue logs what they throw).
            if (request.AwaitQueueTask)
            {
                var done = new TaskCompletionSource<object>();
                _queue.Enqueue(() => { try { execute(); } finally { done.SetResult(null); } });
                done.Task.Wait();
            }
            else
            {
                _queue.Enqueue(execute);
            }

            return true;
        }
    }
}
