/*
 * View model for the call type step. OnLoad reads the current chain step's parameter, exposes its
 * two groups and builds the list of call types. Next builds a new parameter carrying the chosen
 * call type and advances the chain, while Back returns to the previous step. Both commands first
 * run Close, which raises OnClosed, and then move the chain. OnLoad must run before Next, because
 * Next reads the parameter that OnLoad fetched; OnUnload clears the bound state.
 */
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Controls.Dialog;
using DrameNix.Contracts;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using MineTra.Contracts;
using C9Logging.Contracts;

namespace QuabeVia.Components.GlobalSearch.ButtonCreation
{
    public class ButtonCreationChooseCallTypeViewModel : BindableBase, IButtonCreationChooseCallTypeViewModel
    {
        private readonly IChainableService _chainableService;
        /// <summary>
        /// Parameter read from the chain's current step in OnLoad; it is null until then.
        /// </summary>
        private ButtonCreationParameter _parameter = null!;

        public ButtonCreationChooseCallTypeViewModel(IChainableService chainableService)
        {
            _chainableService = chainableService;

            CloseCommand = new DelegateCommand(() =>
            {
                _logService.Kpi("Closing view at call type selection stage.");
                // Listeners receive null as the event argument.
                OnClosed?.Invoke(null!);
            });

            BackCommand = new DelegateCommand(() =>
            {
                _logService.Kpi("Going back to previous view from call type selection.");
                // The view is closed before the chain moves back, in the same order that Next
                // uses.
                CloseCommand.Execute(null!);
                _chainableService.MovePrevious();
            });

            NextCommand = new DelegateCommand(() =>
                {
                    // SelectedCallType cannot be null here, because the CanExecute check below
                    // requires a selection.
                    _logService.Kpi("Moving next. Selected call type: " + SelectedCallType!.DisplayName);
                    // Self, both groups and the target user are carried over from the loaded
                    // parameter; only the call type comes from the selection.
                    var parameter = new ButtonCreationParameter(_parameter.Self,
                        _parameter.SelfGroup,
                        _parameter.TargetUser,
                        _parameter.TargetGroup,
                        SelectedCallType!.CallType);

                    CloseCommand.Execute(null!);
                    _chainableService.MoveNext(parameter);
                },
                () => SelectedCallType != null);
        }

        public ICommand CloseCommand { get; }

        public void OnLoad()
        {
            // The cast expects the current step to hold a ButtonCreationParameter; any other type
            // throws InvalidCastException.
            _parameter = (ButtonCreationParameter)_chainableService.Current.GetParameter();

            SelfGroup = _parameter.SelfGroup;
            TargetGroup = _parameter.TargetGroup;
            CallTypes = new List<ButtonCreationCallType>
            {
                new()
                {
                    CallType = CallType.Shoutdown,
                    DisplayName = "Shoutdown",
                    Description = "Audio is received instantly by all participants in the connection, with no ringing or notification.",
                    IsEnabled = true,
                },
                new()
                {
                    CallType = CallType.Ringdown,
                    DisplayName = "Ringdown",
                    Description = "The connection rings like a phone call which recipients must answer to hear audio.",
                    IsEnabled = SelfGroup.GroupId != TargetGroup.GroupId
                }
            };
        }

        public void OnUnload(object obj)
        {
            // Clearing the selection here means a later OnLoad starts with nothing selected and
            // Next disabled.
            SelfGroup = null!;
            TargetGroup = null!;
            SelectedCallType = null;
            CallTypes = null!;
        }

        public event Action<object>? OnClosed;
        /// <summary>
        /// One logger is shared by all instances and is taken from the LogService singleton.
        /// </summary>
        private static readonly ILogService _logService = LogService.Instance;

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
            get { return _callTypes; }
            set { SetProperty(ref _callTypes, value); }
        }

        public ButtonCreationCallType? SelectedCallType
        {
            get { return _selectedCallType; }
            set
            {
                // SetProperty returns true only when the value actually changes, so Next's enabled
                // state is re-evaluated only on a real change.
                if (SetProperty(ref _selectedCallType, value))
                    ((DelegateCommand)NextCommand).RaiseCanExecuteChanged();
            }
        }

        public ICommand NextCommand { get; }
        public ICommand BackCommand { get; }
        private ButtonCreationFirmGroup _selfGroup = null!;
        private ButtonCreationFirmGroup _targetGroup = null!;
        private IList<ButtonCreationCallType> _callTypes = null!;
        private ButtonCreationCallType? _selectedCallType;
    }

    /// <summary>
    /// Entry in the call type list. IsEnabled holds the availability computed in OnLoad.
    /// </summary>
    public class ButtonCreationCallType
    {
        public CallType CallType { get; set; }
        public string DisplayName { get; set; } = null!;
        public string Description { get; set; } = null!;
        public bool IsEnabled { get; set; }
    }
}
