/*
 * Lets the user choose how a new button connects, Shoutdown or Ringdown. OnLoad reads the current
 * chainable's parameter, asks the connection count controller which call types are allowed between
 * the caller's groups and the target's groups, and lists both types with only the allowed ones
 * enabled. Next copies the loaded parameter with the chosen call type and passes it to the
 * chainable service, while Back moves to the previous step. Both first run CloseCommand, which
 * raises OnClosed, and OnUnload clears the bound state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using DrameNix.Common.Components.ConnectionAmountControl;
using DrameNix.Common.Controls.Dialog;
using DrameNix.Common.Components.Logging;
using C9Logging.Contracts;
using MineTra.Contracts;
using Prism.Commands;
using Prism.Mvvm;

namespace QuabeVia.Components.GlobalSearch.ButtonCreation
{
    public class ButtonCreationChooseCallTypeViewModel : BindableBase, IButtonCreationChooseCallTypeViewModel
    {
        private readonly IChainableService _chainableService;
        private readonly IConnectionCountController _connectionCountController;

        /// <summary>
        /// Set by OnLoad; NextCommand copies every field of it except the call type, so it relies
        /// on OnLoad having run.
        /// </summary>
        private ButtonCreationParameter _parameter;
        /// <summary>
        /// Because this field is static, every instance of this view model shares one log service
        /// instance.
        /// </summary>
        private static ILogService _logService = LogService.Instance;

        private ButtonCreationFirmGroup _selfGroup;
        private ButtonCreationFirmGroup _targetGroup;
        private IList<ButtonCreationCallType> _callTypes;
        private ButtonCreationCallType _selectedCallType;

        public ButtonCreationChooseCallTypeViewModel(IChainableService chainableService, IConnectionCountController connectionCountController)
        {
            _chainableService = chainableService;
            _connectionCountController = connectionCountController;

            CloseCommand = new DelegateCommand(() =>
            {
                _logService.Kpi($"Closing view at call type selection stage.");
                OnClosed?.Invoke(null);
            });

            BackCommand = new DelegateCommand(() =>
            {
                _logService.Kpi($"Going back to previous view from call type selection.");
                CloseCommand.Execute(null);
                _chainableService.MovePrevious();
            });

            // Enabled only while a call type is selected; the SelectedCallType setter re-evaluates
            // this condition each time the selection changes.
            NextCommand = new DelegateCommand(() =>
            {
                _logService.Kpi($"Moving next. Selected call type: {SelectedCallType.DisplayName}");
                // The new parameter keeps the loaded Self, SelfGroup, targets and IsSameFirm
                // unchanged and only swaps in the selected call type.
                var parameter = new ButtonCreationParameter(_parameter.Self, _parameter.SelfGroup, _parameter.TargetUser, _parameter.TargetGroup, _parameter.IsSameFirm, SelectedCallType.CallType);

                CloseCommand.Execute(null);
                _chainableService.MoveNext(parameter);
            }, () => SelectedCallType != null);
        }

        public ICommand CloseCommand { get; }

        public void OnLoad()
        {
            // The cast assumes the current chainable holds a ButtonCreationParameter; any other
            // non-null type throws InvalidCastException.
            _parameter = (ButtonCreationParameter)_chainableService.Current.GetParameter();

            // A target group takes precedence. Otherwise every group of the target user is used,
            // so a user in groups A and B yields [A, B]. With neither target set, the list stays
            // empty.
            var targetGroupIds = new List<string>();
            if (_parameter.TargetGroup != null)
            {
                targetGroupIds.Add(_parameter.TargetGroup.GroupId);
            }
            else if (_parameter.TargetUser != null)
            {
                foreach (var group in _parameter.TargetUser.Groups)
                {
                    targetGroupIds.Add(group.GroupId);
                }
            }

            // The controller's answer only decides which options are enabled. Both options are
            // always listed, so a type it does not return is shown disabled rather than removed.
            var possibleCallTypes = _connectionCountController.GetPossibleConnectionTypesForCreation(_parameter.Self.Groups.Select(g => g.GroupId).ToList(), targetGroupIds, _parameter.IsSameFirm)
                .ToList();
            SelfGroup = _parameter.SelfGroup;
            TargetGroup = _parameter.TargetGroup;

            CallTypes = new List<ButtonCreationCallType>
            {
                new ButtonCreationCallType
                {
                    CallType = CallType.ShoutDown,
                    DisplayName = "Shoutdown",
                    Description = "Audio is received instantly by all participants in the connection, with no ringing or notification.",
                    IsEnabled = possibleCallTypes.Contains(CallType.ShoutDown)
                },
                new ButtonCreationCallType
                {
                    CallType = CallType.RingDown,
                    DisplayName = "Ringdown",
                    Description = "The connection rings like a phone call which recipients must answer to hear audio.",
                    IsEnabled = possibleCallTypes.Contains(CallType.RingDown)
                }
            };
        }

        public bool CanUnload()
        {
            return true;
        }

        /// <summary>
        /// Resetting SelectedCallType to null also re-queries NextCommand, leaving it disabled
        /// until a new selection is made.
        /// </summary>
        public void OnUnload(object obj)
        {
            SelfGroup = null;
            TargetGroup = null;
            SelectedCallType = null;
            CallTypes = null;
        }

        public event Action<object> OnClosed;

        public ButtonCreationFirmGroup SelfGroup
        {
            get { return _selfGroup; }
            private set { SetProperty(ref _selfGroup, value); }
        }

        public ButtonCreationFirmGroup TargetGroup
        {
            get { return _targetGroup; }
            private set { SetProperty(ref _targetGroup, value); }
        }

        public IList<ButtonCreationCallType> CallTypes
        {
            get => _callTypes;
            set => SetProperty(ref _callTypes, value);
        }

        public ButtonCreationCallType SelectedCallType
        {
            get => _selectedCallType;
            set
            {
                // SetProperty returns true only when the value actually changes, so the command is
                // re-queried only then.
                if (SetProperty(ref _selectedCallType, value))
                    ((DelegateCommand)NextCommand).RaiseCanExecuteChanged();
            }
        }

        public ICommand NextCommand { get; }
        public ICommand BackCommand { get; }
    }

    /// <summary>
    /// One selectable option: the call type it stands for, the name and description shown for it,
    /// and whether the controller allowed it.
    /// </summary>
    public class ButtonCreationCallType
    {
        public CallType CallType { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public bool IsEnabled { get; set; }
    }
}
