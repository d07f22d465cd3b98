/*
 * Holds editable copies of a shout button's label and its float, popup and priority flags, taken
 * from the ShoutDownViewModel. CanSave stays true only while at least one value differs from the
 * view model and the label passes the character check. Each property setter re-runs UpdateCanSave
 * when its value actually changes, and Setup holds those checks back while seeding. Save sends
 * only the changed fields through the view model's ProtobufService and applies these settings back
 * to the view model only when the response has a success status.
 */
using DrariRia.Dto;
using DrameNix.Common.Components.RestCall;
using QuabeVia.Components.DialBoard.Button.AdvancedSettings;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace C9CallTypes.ShoutDown.AdvancedSettings
{
    public class ShoutListenOnlySettings : Settings
    {
        private ShoutDownViewModel _viewModel;
        private string _label;
        private bool _float;
        private bool _priority;
        private bool _isSetup;
        private bool _autoConnectCancelled;
        private bool _popup;

        /// <summary>
        /// ViewModel is assigned before Setup because the final UpdateCanSave in Setup compares
        /// every value against the view model.
        /// </summary>
        public ShoutListenOnlySettings(ShoutDownViewModel viewModel)
        {
            ViewModel = viewModel;
            Setup(viewModel.ButtonLabel,
                viewModel.AllowFloat,
                viewModel.AllowPopupNotification,
                viewModel.Priority);
        }
        public string Label
        {
            get { return _label; }
            set
            {
                if (SetProperty(ref _label, value, nameof(Label)))
                {
                    UpdateCanSave();
                }
            }
        }

        public bool Float
        {
            get { return _float; }
            set
            {
                if (SetProperty(ref _float, value, nameof(Float)))
                {
                    UpdateCanSave();
                }

            }
        }

        public bool PopUp
        {
            get { return _popup; }
            set
            {
                if (SetProperty(ref _popup, value, nameof(PopUp)))
                {
                    UpdateCanSave();
                }
            }
        }

        public bool Priority
        {
            get { return _priority; }
            set
            {
                if (SetProperty(ref _priority, value, nameof(Priority)))
                {
                    UpdateCanSave();
                }
            }
        }

        public ShoutDownViewModel ViewModel
        {
            get { return _viewModel; }
            set { SetProperty(ref _viewModel, value, nameof(ViewModel)); }
        }

        /// <summary>
        /// Returns without any request when CanSave is false. The button carries the view model's
        /// Id plus only the fields that differ. A blank or whitespace label is never sent, so the
        /// stored label is kept.
        /// </summary>
        public override async Task Save()
        {
            if (!CanSave)
            {
                return;
            }

            var button = new userButtonArr
            {
                Id = ViewModel.Button.Id
            };

            // Include changed Appearance properties
            if (!string.IsNullOrWhiteSpace(Label) && Label != ViewModel.ButtonLabel)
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

            // These are the query parameters for the PUT. The result is logged through the view
            // model before its status is checked.
            Dictionary<string, string> dictionary = new Dictionary<string, string>
            {
                {"action", "user"},
                {"cmd", "V3Button"},
            };
            var result = await ViewModel.ProtobufService.PutAsync<userButtonArrList>(dictionary, button);
            ViewModel.LogSettingsResult(result);

            // ApplySettings (this) on View Model
            if (result.IsSuccessStatusCode)
            {
                ViewModel.ApplySettings(this);
            }
        }

        public override void RevertLabel()
        {
            Label = ViewModel.ButtonLabel;
        }

        /// <summary>
        /// Reports false once after _autoConnectCancelled is set and clears the flag during that
        /// same read, so the next query returns true.
        /// </summary>
        public override bool CanClose
        {
            get
            {
                if (_autoConnectCancelled)
                {
                    _autoConnectCancelled = false;
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// _isSetup makes the four setters skip UpdateCanSave while they are seeded, so exactly one
        /// check runs, after the flag is cleared.
        /// </summary>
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

        /// <summary>
        /// A label that is null, whitespace or equal to ButtonLabel counts as unchanged. For
        /// example, with the label unchanged, Float false and AllowFloat true, canSave is true, and
        /// the label character check below can still turn it back to false.
        /// </summary>
        private void UpdateCanSave()
        {
            if (_isSetup)
            {
                return;
            }

            // Enable the save command if any of the objects properties are different from the ViewModel
            var canSave = !(string.IsNullOrWhiteSpace(_label) || (_label.Equals(ViewModel.ButtonLabel))) ||
                          _float != ViewModel.AllowFloat || _popup != ViewModel.AllowPopupNotification ||
                          _priority != ViewModel.Priority;

            // Only notify if there is a change
            if (canSave != CanSave)
            {
                CanSave = canSave;
            }

            // Secondary check based on current setting
            if (CanSave)
            {
                // Can not save with a label that contains invalid characters
                CanSave = Label.IsAlphaNumericWhiteSpaceSpecialChars();
            }
        }
    }
}
