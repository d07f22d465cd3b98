/*
 * Backs the target group choice. On load it reads the current chainable's ButtonCreationParameter
 * and keeps only those target-user groups that the connection count controller allows for the call
 * type. It exposes them, with the target user, for binding. Selecting a group enables Next, which
 * builds a new parameter with that group, closes the view and advances the chain; Back closes and
 * moves the chain back.
 */
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Controls.Dialog;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.Components.ConnectionAmountControl;

namespace QuabeVia.Components.GlobalSearch.ButtonCreation
{
    public class ButtonCreationChooseTargetGroupViewModel : BindableBase, IButtonCreationChooseTargetGroupViewModel
    {
        /// <summary>
        /// Shared static logger used for the KPI entries on close and back.
        /// </summary>
        private static readonly ILogService _logService = LogService.Instance;
        private readonly IChainableService _chainableService;
        private readonly IConnectionCountController _connectionCountController;

        private ButtonCreationFirmGroup _selectedGroup;
        private ButtonCreationParameter _parameter;
        private ButtonCreationUser _user;
        private IList<ButtonCreationFirmGroup> _groups;

        public ButtonCreationChooseTargetGroupViewModel(IChainableService chainableService,
                                                        IConnectionCountController connectionCountController)
        {
            _chainableService = chainableService;
            _connectionCountController = connectionCountController;

            CloseCommand = new DelegateCommand(() =>
            {
                _logService.Kpi("Closing view at target group selection stage.");
                OnClosed?.Invoke(null);
            });

            NextCommand = new DelegateCommand(() =>
            {
                // The new parameter is built before CloseCommand runs, so it captures the current
                // selection; every field besides the group is copied from the loaded parameter.
                var param = new ButtonCreationParameter(_parameter.Self, _parameter.SelfGroup, _parameter.TargetUser, _selectedGroup, _parameter.IsSameFirm, _parameter.CallType);
                // Closing logs the close KPI and raises OnClosed; only then does MoveNext pass the
                // chosen group on.
                CloseCommand.Execute(null);
                _chainableService.MoveNext(param);
            },
            () => SelectedGroup != null);

            BackCommand = new DelegateCommand(() =>
            {
                _logService.Kpi("Going back to previous view from target group selection.");
                // Back also goes through CloseCommand, so the close KPI is logged after the back
                // KPI.
                CloseCommand.Execute(null);
                _chainableService.MovePrevious();
            });
        }

        public ICommand CloseCommand { get; }

        public void OnLoad()
        {
            _parameter = (ButtonCreationParameter)_chainableService.Current.GetParameter();

            var currentUserGroupIds = _parameter.Self.Groups.Select(g => g.GroupId).ToList();
            var targetUserGroupIds = _parameter.TargetUser.Groups.Select(g => g.GroupId).ToList();
            // The controller receives both users' group id lists and the call type, and returns
            // the target group ids usable for this call.
            var toGroupIdsCanUse = _connectionCountController.GetPossibleTargetGroup(currentUserGroupIds, targetUserGroupIds, _parameter.CallType);
            // A target group is kept only if its id is among the returned ids, in the target
            // user's order; an empty result leaves nothing to select and Next disabled.
            Groups = _parameter.TargetUser.Groups.Where(g => toGroupIdsCanUse.Contains(g.GroupId)).ToList();

            User = _parameter.TargetUser;
        }

        public void OnUnload(object obj)
        {
            User = null;
            // Clearing SelectedGroup also disables Next through the setter.
            SelectedGroup = null;
        }

        public bool CanUnload()
        {
            return true;
        }

        public event Action<object> OnClosed;

        public ButtonCreationUser User
        {
            get => _user;
            private set => SetProperty(ref _user, value);
        }

        public IList<ButtonCreationFirmGroup> Groups
        {
            get => _groups;
            set => SetProperty(ref _groups, value);
        }

        public ButtonCreationFirmGroup SelectedGroup
        {
            get => _selectedGroup;
            set
            {
                // SetProperty returns true only when the value changes, so the command's
                // CanExecute is re-evaluated only on a real change.
                if (SetProperty(ref _selectedGroup, value))
                {
                    ((DelegateCommand)NextCommand).RaiseCanExecuteChanged();
                }
            }
        }

        public ICommand NextCommand { get; }

        public ICommand BackCommand { get; }
    }
}
