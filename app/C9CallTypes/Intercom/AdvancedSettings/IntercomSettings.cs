/*
 * Backs the advanced-settings panel of an intercom button. It copies the view model's current
 * values into editable properties, and every edit re-checks whether any value now differs from the
 * view model, which sets CanSave. Save sends only the changed fields in a protobuf PUT. When that
 * PUT succeeds, it pushes the new values back through ApplySettings and logs a KPI entry if the
 * latching behaviour changed. IsPeerToPeer and IsRecorded are shown but never sent or compared.
 */
using System.Threading.Tasks;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using DrariRia.Dto;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.Models;
using DrameNix.Common.Models;
using System.Collections.Generic;
using System.Linq;
using DrameNix.Common.Components.RestCall;
using QuabeVia.Components.DialBoard.Button.AdvancedSettings;

namespace C9CallTypes.Intercom.AdvancedSettings
{
    public class IntercomSettings : Settings
    {
        private IntercomViewModel _viewModel;
        private readonly ILogService _logService;
        private string _label;
        private bool _float;
        private ReceiveCallMode _receiveCallState;
        private bool _popUp;
        private bool _priority;
        private bool _isSetup;
        private bool _isPeerToPeer;
        private bool _isLatching;

        /// <summary>
        /// Setup must run after ViewModel is assigned, because UpdateCanSave compares against
        /// ViewModel.
        /// </summary>
        public IntercomSettings(IntercomViewModel viewModel, ICloudHubService cloudHubService, ILogService logService)
        {
            ViewModel = viewModel;
            _logService = logService;
            // The latching option is offered only when the cloud hub reports at least one device.
            ShowLatchingOption = cloudHubService.GetDevices().Any();
            Setup(viewModel.ButtonLabel, viewModel.AllowFloat, viewModel.ReceiveCallState, viewModel.AllowPopupNotification, viewModel.Priority, viewModel.IsLatching, viewModel.InitiallyRecorded);
            // Set after Setup because peer-to-peer takes no part in CanSave or the save request.
            IsPeerToPeer = viewModel.IsP2P;
        }

        public bool ShowLatchingOption { get; set; }

        public IntercomViewModel ViewModel
        {   
            get => _viewModel;
            set => SetProperty(ref _viewModel, value);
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

        public bool PopUp
        {
            get => _popUp;
            set
            {
                if (SetProperty(ref _popUp, value))
                {
                    UpdateCanSave();
                }
            }
        }

        /// <summary>
        /// Filled once from the view model's InitiallyRecorded value and never included in Save.
        /// </summary>
        public bool IsRecorded { get; private set; }

        public bool IsPeerToPeer
        {
            get => _isPeerToPeer;
            set => SetProperty(ref _isPeerToPeer, value);
        }

        public ReceiveCallMode ReceiveCallState
        {
            get => _receiveCallState;
            set
            {
                if (SetProperty(ref _receiveCallState, value))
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

        public bool IsLatching
        {
            get => _isLatching;
            set
            {
                if(SetProperty(ref _isLatching, value))
                {
                    UpdateCanSave();
                }
            }
        }

        /// <summary>
        /// A blocked or unchanged form makes no request.
        /// </summary>
        public override async Task Save()
        {
            if (!CanSave)
            {
                return;
            }

            // The request starts with only the button Id; the checks below add a field only when
            // its value differs from the view model.
            var putRequest = new userButtonArr
            {
                Id = ViewModel.Button.Id
            };
            // A blank label is never sent, even if the stored label differs, so clearing the box
            // keeps the old label.
            if (!string.IsNullOrWhiteSpace(Label) && Label != ViewModel.ButtonLabel)
            {
                putRequest.ButtonLabel = Label;
            }

            if (Float != ViewModel.AllowFloat)
            {
                putRequest.AllowFloat = Float;
            }

            // Unlike the other fields, ReceiveCallState is always sent, changed or not.
            putRequest.ReceiveCallState = ReceiveCallState.ToReceiveCallState();

            if (PopUp != ViewModel.AllowPopupNotification)
            {
                putRequest.AllowPopUp = PopUp;
            }

            if (Priority != ViewModel.Priority)
            {
                putRequest.Priority = Priority;
            }

            // Kept in a local because ApplySettings below updates the view model, after which the
            // comparison would no longer show a change.
            bool hasLatchingChanged = IsLatching != ViewModel.IsLatching;
            if (hasLatchingChanged)
            {
                putRequest.IsLatching = IsLatching;
            }

            var queryParams = new Dictionary<string, string>
            {
                {"action", "user"},
                {"cmd", "V3Button"}
            };

            // The view model's own state changes only after a success status; on failure it keeps
            // its old values and this object keeps the edits.
            var response = await ViewModel.ProtobufService.PutAsync<userButtonArrList>(queryParams, putRequest);
            ViewModel.LogSettingsResult(response);
            if (response.IsSuccessStatusCode)
            {
                ViewModel.ApplySettings(this);
                if(hasLatchingChanged)
                {
                    if(IsLatching)
                    {
                        _logService.Kpi("Intercom Button behavior set to Latching through advanced settings.");
                    }
                    else
                    {
                        _logService.Kpi("Intercom Button behavior set to Momentary through advanced settings.");
                    }
                }
            }
        }

        /// <summary>
        /// Going through the Label setter re-runs UpdateCanSave, so reverting an edited label can
        /// turn CanSave off again.
        /// </summary>
        public override void RevertLabel() => Label = ViewModel.ButtonLabel;

        /// <summary>
        /// While _isSetup is true, each setter's UpdateCanSave returns early, so the seven
        /// assignments cost one check at the end instead of seven partial ones.
        /// </summary>
        private void Setup(string label, bool shouldFloat, ReceiveCallMode receiveCallState, bool popup,
            bool priority, bool isLatching, bool isRecorded)
        {
            _isSetup = true;
            Label = label;
            Float = shouldFloat;
            ReceiveCallState = receiveCallState;
            PopUp = popup;
            Priority = priority;
            IsLatching = isLatching;
            IsRecorded = isRecorded;
            _isSetup = false;
            UpdateCanSave();
        }


        private void UpdateCanSave()
        {
            if (_isSetup)
            {
                return;
            }

            // && binds tighter than ||, so the label counts only when it is non-blank and
            // different. Example: a blank label with every other field unchanged gives false,
            // while an unchanged label plus a toggled Float gives true.
            var canSave = !string.IsNullOrWhiteSpace(_label) && !_label.Equals(ViewModel.ButtonLabel)
                                                             || _float != ViewModel.AllowFloat
                                                             || _popUp != ViewModel.AllowPopupNotification
                                                             || _receiveCallState != ViewModel.ReceiveCallState
                                                             || _priority != ViewModel.Priority
                                                             || _isLatching != ViewModel.IsLatching;
            if (canSave != CanSave)
            {
                CanSave = canSave;
            }
            // Even with a change present, saving stays blocked unless Label passes
            // IsAlphaNumericWhiteSpaceSpecialChars.
            if (CanSave)
            {
                CanSave = Label.IsAlphaNumericWhiteSpaceSpecialChars();
            }
        }
    }
}
