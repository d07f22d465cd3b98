/*
 * Runs the button-creation flow as a doubly linked chain of steps, each of which can show one
 * dialog. Steps are added in order, and the first one becomes current. Launch hands the parameter
 * to the current step, while MoveNext and MovePrevious walk the links, passing over steps that ask
 * to be skipped until one is shown or the chain runs out. Reset drops all steps, so a new flow
 * must add them again.
 */
using System.Collections.Generic;
using System.Linq;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Services;
using DrameNix.Contracts;
using C9Logging.Contracts;

namespace QuabeVia.Components.GlobalSearch.ButtonCreation
{
    public class ChainableService : IChainableService
    {
        private readonly IDialogService _dialogService;
        private readonly INotificationService _notificationService;
        private readonly ILogService _logService;
        private readonly IList<IChainable> _items = new List<IChainable>();

        public ChainableService(IDialogService dialogService, INotificationService notificationService, ILogService logService)
        {
            _dialogService = dialogService;
            _notificationService = notificationService;
            _logService = logService;
        }

        public IChainableService AddStep(IChainable step)
        {
            // While Current is null the step becomes current with no links; otherwise it is linked
            // after the last added step.
            if (Current != null)
            {
                var previousChain = _items.Last();
                previousChain.Next = step;
                step.Previous = previousChain;
            }
            else
            {
                Current = step;
            }
            _items.Add(step);
            return this;
        }

        public void Launch(object parameter)
        {
            LaunchNext(parameter);
        }

        public void MoveNext(object parameter)
        {
            // Moving past the last step leaves Current null, and LaunchNext then does nothing.
            Current = Current?.Next;
            LaunchNext(parameter);
        }

        public void MovePrevious()
        {
            Current = Current?.Previous;
            LaunchPrevious();
        }

        public IChainable Current { get; private set; }

        public void Reset()
        {
            Current = null;
            _items.Clear();
        }

        private void LaunchNext(object parameter)
        {
            if (Current == null)
                return;

            // A rejected parameter logs the step type, notifies the user and stops, leaving
            // Current on that step with no dialog shown.
            if (!Current.SetParameter(parameter))
            {
                _logService.Error($"Parameter error during button creation process, current chainable is {Current.GetType()}");
                _notificationService.Publish("Unexpected Error, please contact your administrator.", NotificationLevel.Error, true, false);
                return;
            }

            if (Current.ShouldSkip())
            {
                // A skipped step decides what the next step receives; the recursion ends when a
                // step is shown, a parameter is rejected or the chain ends.
                var param = Current.GetParamForNextViewWhenCurrentIsSkipped();
                Current = Current.Next;
                LaunchNext(param);
            }
            else
            {
                _dialogService.ShowDialogView(Current.View, Current.ViewModel);
            }
        }

        private void LaunchPrevious()
        {
            if (Current == null)
                return;

            // Going back sets no parameters, so each skip decision uses what that step already
            // holds.
            if (Current.ShouldSkip())
            {
                Current = Current.Previous;
                LaunchPrevious();
            }
            else
            {
                _dialogService.ShowDialogView(Current.View, Current.ViewModel);
            }
        }
    }
}
