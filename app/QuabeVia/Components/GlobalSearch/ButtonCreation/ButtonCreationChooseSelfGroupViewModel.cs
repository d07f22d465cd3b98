/*
 * Lets the user choose which of their own groups a new button connects from. OnLoad reads the
 * current chainable's parameter and offers only the groups the connection count controller allows
 * toward the target group for the chosen call type. Next passes a copy of the parameter with the
 * selected group to the chainable service, and Back moves to the previous step. Both first raise
 * OnClosed through CloseCommand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using DrameNix.Common.Components.ConnectionAmountControl;
using DrameNix.Common.Controls.Dialog;
using DrameNix.Common.Components.Logging;
using C9Logging.Contracts;
using Prism.Commands;
using Prism.Mvvm;

namespace QuabeVia.Components.GlobalSearch.ButtonCreation
{
    public class ButtonCreationChooseSelfGroupViewModel : BindableBase, IButtonCreationChooseSelfGroupViewModel
    {
        private readonly IChainableService _chainableService;
        private readonly IConnectionCountController _connectionCountController;
        private ButtonCreationFirmGroup _selectedGroup;
        /// <summary>
        /// Set by OnLoad and read by NextCommand, which copies its user, targets, IsSameFirm and
        /// call type into the new parameter.
        /// </summary>
        private ButtonCreationParameter _parameter;
        private static ILogService _logService = LogService.Instance;
        private ButtonCreationUser _user;
        private ButtonCreationFirmGroup _targetGroup;
        private IList<ButtonCreationFirmGroup> _groups;

        /// <summary>
        /// Nothing is read from the parameter here; that waits until OnLoad, when the chainable
        /// service's current step holds it.
        /// </summary>
        public ButtonCreationChooseSelfGroupViewModel(IChainableService chainableService, IConnectionCountController connectionCountController)
        {
            _chainableService = chainableService;
            _connectionCountController = connectionCountController;
            CloseCommand = new DelegateCommand(() =>
            {
                _logService.Kpi($"Closing view at own group selection stage.");
                OnClosed?.Invoke(null);
            });

            // Enabled only while a group is selected; the SelectedGroup setter re-queries this
            // condition when the selection changes.
            NextCommand = new DelegateCommand(() =>
            {
                var parameter =new ButtonCreationParameter(_parameter.Self, SelectedGroup, _parameter.TargetUser, _parameter.TargetGroup, _parameter.IsSameFirm, _parameter.CallType);

                CloseCommand.Execute(null);
                _chainableService.MoveNext(parameter);
            }, () => SelectedGroup!=null);

            BackCommand = new DelegateCommand(() =>
            {
                _logService.Kpi($"Going back to previous view from own group selection.");
                CloseCommand.Execute(null);
                _chainableService.MovePrevious();
            });
        }

        public ICommand CloseCommand { get; }

        public void OnLoad()
        {
            _parameter = (ButtonCreationParameter) _chainableService.Current.GetParameter();
            var groupIds = _parameter.Self.Groups.Select(g => g.GroupId).ToList();
            var targetGroupId = _parameter.TargetGroup.GroupId;
            var fromGroupIdsToUse = _connectionCountController.GetPossibleFromGroup(groupIds, targetGroupId, _parameter.CallType);
            
            // Filtering keeps the order of the caller's own group list. With groups G1, G2, G3 and
            // allowed ids [G3, G1], Groups becomes [G1, G3].
            Groups = _parameter.Self.Groups.Where(g => fromGroupIdsToUse.Contains(g.GroupId)).ToList();
            User = _parameter.Self;
            TargetGroup = _parameter.TargetGroup;
        }

        public bool CanUnload()
        {
            return true;
        }

        /// <summary>
        /// Only User and SelectedGroup are cleared; Groups and TargetGroup keep their values until
        /// the next OnLoad replaces them. Clearing SelectedGroup also disables NextCommand.
        /// </summary>
        public void OnUnload(object obj)
        {
            User = null;
           
            SelectedGroup = null;
        }

        public event Action<object> OnClosed;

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

        public ButtonCreationFirmGroup SelectedGroup
        {
            get { return _selectedGroup; }
            set
            {
                // SetProperty reports whether the value changed, so the command is re-queried only
                // when it actually changes.
                if (SetProperty(ref _selectedGroup, value))
                    ((DelegateCommand)NextCommand).RaiseCanExecuteChanged();
            }
        }

        public IList<ButtonCreationFirmGroup> Groups
        {
            get => _groups;
            set => SetProperty(ref _groups, value);
        }

        public ICommand NextCommand { get; }
        public ICommand BackCommand { get;}
    }
}
