/*
 * View model for the own group step. OnLoad reads the current chain step's parameter and exposes
 * its user and target group. Next builds a new parameter with the selected group as the self group
 * and advances the chain, while Back returns to the previous step. Both commands first run Close,
 * which raises OnClosed, and then move the chain. OnLoad must run before Next, which reads the
 * stored parameter.
 */
using System;
using System.Windows.Input;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Controls.Dialog;
using DrameNix.Contracts;
using Prism.Commands;
using Prism.Mvvm;
using C9Logging.Contracts;

namespace QuabeVia.Components.GlobalSearch.ButtonCreation
{
    public class ButtonCreationChooseSelfGroupViewModel : BindableBase, IButtonCreationChooseSelfGroupViewModel
    {
        private readonly IChainableService _chainableService;

        public ButtonCreationChooseSelfGroupViewModel(IChainableService chainableService)
        {
            _chainableService = chainableService;

            CloseCommand = new DelegateCommand(() =>
            {
                _logService.Kpi("Closing view at own group selection stage.");
                OnClosed?.Invoke(null!);
            });

            NextCommand = new DelegateCommand(() =>
                {
                    // Only the self group is replaced; self, target user, target group and call
                    // type are copied from the parameter read in OnLoad.
                    var parameter = new ButtonCreationParameter(_parameter.Self,
                        SelectedGroup,
                        _parameter.TargetUser,
                        _parameter.TargetGroup,
                        _parameter.CallType);

                    CloseCommand.Execute(null!);
                    _chainableService.MoveNext(parameter);
                },
                () => SelectedGroup != null);

            BackCommand = new DelegateCommand(() =>
            {
                _logService.Kpi("Going back to previous view from own group selection.");
                CloseCommand.Execute(null!);
                _chainableService.MovePrevious();
            });
        }

        public ICommand CloseCommand { get; }

        public void OnLoad()
        {
            // The cast throws if the current step holds anything other than a
            // ButtonCreationParameter.
            _parameter = (ButtonCreationParameter)_chainableService.Current.GetParameter();

            User = _parameter.Self;
            TargetGroup = _parameter.TargetGroup;
        }

        public void OnUnload(object obj)
        {
            User = null!;
            // Clears the user and the selection; the next OnLoad sets the user and target group
            // again.
            SelectedGroup = null!;
        }

        public event Action<object>? OnClosed;
        private static readonly ILogService _logService = LogService.Instance;

        public ButtonCreationUser User
        {
            get { return _user; }
            private set { SetProperty(ref _user, value); }
        }

        public ButtonCreationFirmGroup TargetGroup
        {
            get { return _targetGroup; }
            private set { SetProperty(ref _targetGroup, value); }
        }

        public ButtonCreationFirmGroup? SelectedGroup
        {
            get { return _selectedGroup; }
            set
            {
                // Next's CanExecute is re-evaluated only when the selection actually changed.
                if (SetProperty(ref _selectedGroup, value))
                    ((DelegateCommand)NextCommand).RaiseCanExecuteChanged();
            }
        }

        public ICommand NextCommand { get; }
        public ICommand BackCommand { get; }

        private ButtonCreationFirmGroup? _selectedGroup;
        private ButtonCreationParameter _parameter = null!;
        private ButtonCreationUser _user = null!;
        private ButtonCreationFirmGroup _targetGroup = null!;
    }
}
