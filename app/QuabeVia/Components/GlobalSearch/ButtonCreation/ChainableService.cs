/*
 * Runs a chain of steps, each shown as a dialog. AddStep links the steps both ways and makes the
 * first one current. Launch, MoveNext and MovePrevious move Current and show its view through the
 * dialog service, passing over steps that ask to be skipped. Reset clears the chain, which is
 * needed before building a new one, because AddStep appends to the existing list.
 */
using System.Collections.Generic;
using System.Linq;
using C9Logging.Contracts;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Services;

namespace QuabeVia.Components.GlobalSearch.ButtonCreation
{
    public class ChainableService : IChainableService
    {
        private readonly IDialogService _dialogService;
        private readonly INotificationService _notificationService;
        private readonly ILogService _logService;
        private readonly IList<IChainable> _items = new List<IChainable>();

        public ChainableService(
            IDialogService dialogService,
            INotificationService notificationService,
            ILogService logService)
        {
            _dialogService = dialogService;
            _notificationService = notificationService;
            _logService = logService;
        }

        public IChainableService AddStep(IChainable step)
        {   
            // Linking depends on Current, not on the list. Once MoveNext passes the last step,
            // Current is null, so a step added then becomes current without being linked to the
            // earlier steps.
            if (Current != null)
            {
                var last = _items.Last();
                last.Next = step;
                step.Previous = last;
            }
            else
            {
                Current = step;
            }

            // Add to list afterwards prevent scenario where first node has parent
            _items.Add(step);
            // Returns this so steps can be added in a fluent chain.
            return this;
        }

        public void Launch(object parameter)
        {
            // Starts at Current without advancing and passes the parameter to its SetParameter.
            LaunchNext(parameter);
        }
        
        public void MoveNext(object parameter)
        {
            // Past the last step Current becomes null, and LaunchNext then does nothing.
            Current = Current?.Next;
            LaunchNext(parameter);
        }

        public void MovePrevious()
        {
            // No parameter is passed back; the earlier step keeps whatever parameter it already
            // has.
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
            {
                return;
            }

            // Parameter Error
            if (!Current.SetParameter(parameter))
            {
                // Current stays on the failing step and no dialog is shown.
                _logService.Error($"Parameter error during button creation process, current chainable is {Current.GetType()}");
                _notificationService.Publish("Unexpected Error, please contact your administrator.", NotificationLevel.Error, true, false, false, null);
                return;
            }

            // Skip Step
            if (Current.ShouldSkip())
            {
                // The skipped step supplies the next step's parameter. The recursion continues
                // until a step is shown, a parameter is rejected, or the chain ends with Current
                // null.
                var param = Current.GetParamForNextViewWhenCurrentIsSkipped();
                Current = Current.Next;
                LaunchNext(param);
                return;
            }

            _dialogService.ShowDialogView(Current.View, Current.ViewModel);
        }
        
        private void LaunchPrevious()
        {
            if (Current == null)
            {
                return;
            }

            // Skipping backwards uses no parameters. If every earlier step is skipped, Current
            // ends as null and nothing is shown.
            if (Current.ShouldSkipWhenGoingPrevious())
            {
                Current = Current.Previous;
                LaunchPrevious();
                return;
            }

            _dialogService.ShowDialogView(Current.View, Current.ViewModel);
        }
    }
}
