/*
 * Keeps editable copies of a SIP dynamic talk-back button's label and latching flag, and
 * recomputes CanSave whenever either one differs from the view model. The constructor loads both
 * fields through Setup, so CanSave is worked out once. After that, each setter that changes a
 * value triggers the check again. Save sends both values as query parameters in a PUT. On success
 * it copies them into the view model with ApplySettings and logs a KPI line if latching changed.
 * On failure it publishes an error notification, and the view model keeps its old values.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using C9CallTypes.Intercom.Contracts.Services;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.RestCall;
using QuabeVia.Components.DialBoard.Button.AdvancedSettings;

namespace C9CallTypes.Intercom.AdvancedSettings
{
    /// <summary>
    /// Advanced settings for a SIP dynamic talk-back speed-dial button, covering only the label and
    /// latching.
    /// </summary>
    public class SipDynamicIntercomSettings : Settings
    {
        private readonly IRestCallService _restcallService;
        private readonly INotificationService _notificationService;
        private SipDynamicIntercomSpeedDialModel _viewModel;
        private readonly ILogService _logService;
        private string _label;
        private bool _isSetup;
        private bool _isLatching;

        public SipDynamicIntercomSettings(SipDynamicIntercomSpeedDialModel viewModel, ICloudHubService cloudHubService, IRestCallService restcallService,
            INotificationService notificationService, ILogService logService)
        {
            _restcallService = restcallService;
            _notificationService = notificationService;
            _logService = logService;
            // ViewModel must be assigned before Setup, because UpdateCanSave reads
            // ViewModel.ButtonLabel and ViewModel.IsLatching.
            ViewModel = viewModel;
            ShowLatchingOption = cloudHubService.GetDevices().Any();
            Setup(viewModel.ButtonLabel, viewModel.IsLatching);
        }

        public SipDynamicIntercomSpeedDialModel ViewModel
        {
            get => _viewModel;
            set => SetProperty(ref _viewModel, value);
        }

        public bool ShowLatchingOption { get; set; }

        public string Label
        {
            get => _label;
            set
            {
                // SetProperty returns false when the value is unchanged, so assigning the same
                // label again does not recompute CanSave.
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

        public override async Task Save()
        {
            // Save returns without any request when nothing qualifies, so callers can invoke it
            // without checking CanSave first.
            if (!CanSave)
            {
                return;
            }

            // Taken before ApplySettings so the KPI log still reflects the state that was changed.
            var hasLatchingChanged = IsLatching != ViewModel.IsLatching;

            // Label and latching are always sent together as query parameters, whether or not each
            // one changed.
            var queryParams = new Dictionary<string, string>
            {
                {"id", ViewModel.C9RefNum},
                {"isLatching", IsLatching.ToString()},
                {"label", string.IsNullOrWhiteSpace(Label) ? ViewModel.ButtonLabel : Label},
                {"cmd", "sipDialPlanAppearance"},
                {"action", "sip"}
            };

            // The request body is null, and every value travels in the query string. For example,
            // if the view model's label is "Desk" and the edited label is blank while latching was
            // toggled, "Desk" is sent as the label together with the new latching value.
            var response = await _restcallService.PutAsync<SipDynamicIntercomStaticButton>(queryParams, null);
            if (response.IsSuccessStatusCode)
            {
                // The view model is updated only after the server accepts the change.
                ViewModel.ApplySettings(this);  
                if(hasLatchingChanged)
                {
                    if(IsLatching)
                    {
                        _logService.Kpi("Sip Dynamic Intercom Button behavior set to Latching through advanced settings.");
                    }
                    else
                    {
                        _logService.Kpi("Sip Dynamic Intercom  Button behavior set to Momentary through advanced settings.");
                    }
                }
            }
            else
            {
                // A failed response is reported to the user here, unlike a failed save in the
                // non-SIP talk-back settings, which only logs the result.
                var notification = "The settings failed to apply. Please try again.";
                _notificationService.Publish(notification, NotificationLevel.Error, true);
            }
        }

        /// <summary>
        /// Reverting goes through the Label setter, so CanSave is recomputed. If latching still
        /// differs from the view model, saving can stay enabled.
        /// </summary>
        public override void RevertLabel() => Label = ViewModel.ButtonLabel;

        /// <summary>
        /// Loads both fields with the setup flag set, then checks once whether saving is allowed.
        /// </summary>
        private void Setup(string label, bool isLatching)
        {
            _isSetup = true;
            Label = label;
            IsLatching = isLatching;
            _isSetup = false;
            UpdateCanSave();
        }

        private void UpdateCanSave()
        {
            if (_isSetup)
            {
                return;
            }

            // A blank or unchanged label alone does not enable saving, but a latching change does.
            var canSave = !string.IsNullOrWhiteSpace(_label) && !_label.Equals(ViewModel.ButtonLabel) || _isLatching != ViewModel.IsLatching;
            if (canSave != CanSave)
            {
                CanSave = canSave;
            }
            if (CanSave)
            {
                // Saving stays off while the current label fails the allowed-character check.
                CanSave = Label.IsAlphaNumericWhiteSpaceSpecialChars();
            }
        }
    }
}
