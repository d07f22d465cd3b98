/*
 * Holds the editable settings of a listen-only shout button: label, float, pop-up and priority.
 * The constructor passes the view model's current values to Setup, which assigns them with
 * _isSetup raised and then runs UpdateCanSave once. Afterwards each setter reruns it against the
 * view model's values. Save sends a userButtonArr carrying the button id and only the changed
 * fields, logs the result, and applies the settings on success.
 */
using DrariRia.Dto;
using DrameNix.Common.Components.RestCall;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuabeVia.Components.DialBoard.Button.AdvancedSettings
{
    class ShoutListenOnlySettings : Settings
    {
        private ShoutDownViewModel _viewModel;
        private string _label;
        private bool _float;
        private bool _priority;
        /// <summary>
        /// True only inside Setup, so the four assignments there do not each recompute CanSave.
        /// </summary>
        private bool _isSetup;
        private bool _autoConnectCancelled;
        private bool _popup;

        public ShoutListenOnlySettings(ShoutDownViewModel viewModel)
        {
            ViewModel = viewModel;
            Setup(viewModel.ButtonLabel, viewModel.AllowFloat, viewModel.AllowPopupNotification, viewModel.Priority);
        }

        public string Label
        {
            get => _label;
            set
            {
                if (SetProperty(ref _label, value))
                {
                    UpdateCanSave();
                }
            }
        }

        public bool Float
        {
            get => _float;
            set
            {
                if (SetProperty(ref _float, value))
                {
                    UpdateCanSave();
                }
            }
        }

        public bool PopUp
        {
            get => _popup;
            set
            {
                if (SetProperty(ref _popup, value))
                {
                    UpdateCanSave();
                }
            }
        }

        public bool Priority
        {
            get => _priority;
            set
            {
                if (SetProperty(ref _priority, value))
                {
                    UpdateCanSave();
                }
            }
        }

        /// <summary>
        /// Replacing the view model raises a change notification but does not rerun UpdateCanSave.
        /// </summary>
        public ShoutDownViewModel ViewModel
        {
            get => _viewModel;
            set => SetProperty(ref _viewModel, value);
        }

        public override async Task Save()
        {
            if (!CanSave)
            {
                return;
            }

            // Only the fields that differ from the view model are assigned before the PUT.
            var button = new userButtonArr()
            {
                Id = ViewModel.Button.Id
            };

            if (Label != ViewModel.ButtonLabel)
            {
                button.ButtonLabel = Label;
            }

            if (Float != ViewModel.AllowFloat)
            {
                button.AllowFloat = Float;
            }

            if (PopUp != ViewModel.AllowPopupNotification)
            {
                button.AllowPopUp = PopUp;
            }

            if (Priority != ViewModel.Priority)
            {
                button.Priority = Priority;
            }

            var path = new Dictionary<string, string> { { "action", "user" }, { "cmd", "V3Button" } };
            var result = await ViewModel.ProtobufService.PutAsync<userButtonArrList>(path, button);

            // The result is logged whatever its status code.
            ViewModel.LogSettingsResult(result);
            // apply changes
            if (result.IsSuccessStatusCode)
            {
                ViewModel.ApplySettings(this);
            }
        }

        public override void RevertLabel()
        {
            // Goes through the setter, so CanSave is recomputed for the restored label.
            Label = ViewModel.ButtonLabel;
        }

        public override bool CanClose
        {
            get
            {
                // When the flag is set, one close request is refused and the flag is cleared, so
                // the next request returns true.
                if (_autoConnectCancelled)
                {
                    _autoConnectCancelled = false; //reset
                    return false;
                }
                return true;
            }
        }

        private void Setup(string label, bool shouldFloat, bool popup, bool priority)
        {
            _isSetup = true;
            Label = label;
            Float = shouldFloat;
            PopUp = popup;
            Priority = priority;

            _isSetup = false;
            UpdateCanSave();
        }

        private void UpdateCanSave()
        {
            if (_isSetup)
            {
                return;
            }

            // A whitespace-only label never counts as a change; otherwise any difference in label,
            // float, pop-up or priority from the view model does.
            var canSave = (!string.IsNullOrWhiteSpace(_label) && !_label.Equals(ViewModel.ButtonLabel))
                  || (_float != ViewModel.AllowFloat || _popup != ViewModel.AllowPopupNotification ||
                      _priority != ViewModel.Priority);

            if (canSave != CanSave)
            {
                CanSave = canSave;
            }

            if (CanSave)
            {
                // The label must also pass the character check for CanSave to stay true.
                CanSave = Label.IsAlphaNumericWhiteSpaceSpecialChars();
            }
        }
    }
}
