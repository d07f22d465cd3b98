/*
 * View model for the step where the user picks which of the target user's groups the button
 * connects to. OnLoad reads the current chain step's parameter and exposes its target user.
 * Selecting a group enables Next, which builds a new parameter carrying that group, closes the
 * dialog and asks the chain service to advance.
 */
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Windows;
using System.Windows.Input;
using DrameNix.Common.Components.Logging;
using DrameNix.Contracts;
using C9Logging.Contracts;

namespace QuabeVia.Components.GlobalSearch.ButtonCreation
{
    public class ButtonCreationChooseTargetGroupViewModel : BindableBase, IButtonCreationChooseTargetGroupViewModel
    {
        private static ILogService _logService = LogService.Instance;
        private readonly IChainableService _chainableService;
        private ButtonCreationFirmGroup _selectedGroup;
        private ButtonCreationParameter _parameter;
        private ButtonCreationUser _user;

        public ButtonCreationChooseTargetGroupViewModel(IChainableService chainableService)
        {
            _chainableService = chainableService;
            CloseCommand = new DelegateCommand(() =>
            {
                _logService.Kpi($"Closing view at target group selection stage.");
                OnClosed?.Invoke(null);
            });

            NextCommand = new DelegateCommand(() =>
            {
                // Copies every field of the loaded parameter except TargetGroup, which becomes the
                // selected group; OnLoad must have run first, or _parameter is null.
                var newMasterParameter = new ButtonCreationParameter(_parameter.Self, _parameter.SelfGroup, _parameter.TargetUser, _selectedGroup, _parameter.CallType);
                // The close runs before MoveNext, which launches and may show the next step's
                // dialog.
                CloseCommand.Execute(null);
                _chainableService.MoveNext(newMasterParameter);
            }, () => SelectedGroup  != null);
        }

        public ICommand CloseCommand { get; }


        public void OnLoad()
        {
            _parameter = (ButtonCreationParameter)_chainableService.Current.GetParameter();
            User = _parameter.TargetUser;
        }

        public void OnUnload(object obj)
        {
            // Clearing SelectedGroup through its setter also disables Next.
            User = null;
            SelectedGroup = null;
        }

        public event Action<object> OnClosed;

        public ButtonCreationUser User
        {
            get { return _user; }
            private set { SetProperty(ref _user, value); }
        }

        public ButtonCreationFirmGroup SelectedGroup
        {
            get { return _selectedGroup; }
            set
            {
                // CanExecuteChanged is raised only when the value really changes, so Next is
                // enabled exactly while a group is selected.
                if (SetProperty(ref _selectedGroup, value))
                    ((DelegateCommand)NextCommand).RaiseCanExecuteChanged();
            }
        }

        public ICommand NextCommand { get; }
    }
}
