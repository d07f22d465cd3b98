/*
 * Holds the editable label and latching choice for a SIP dynamic intercom button. It compares them
 * with the values on the button's view model to decide whether saving is allowed, and sends the
 * result to the server through a REST PUT. The constructor stores the view model first and then
 * seeds both fields through Setup, so the CanSave check always has a view model to compare
 * against. Save goes ahead only while CanSave is true. On success the view model takes the new
 * values through ApplySettings; otherwise a notification is published.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.DialPadState.CloudHub;
using C9CallTypes.Intercom.Contracts.Services;

namespace QuabeVia.Components.DialBoard.Button.AdvancedSettings
{
    public class SipDynamicIntercomSettings : Settings
    {
        #region Fields

        private readonly IRestCallService _restcallService;
        private readonly INotificationService _notificationService;
        private SipDynamicIntercomSpeedDialModel _viewModel;
        private string _label;
        /// <summary>
        /// _isSetup is true only while Setup assigns the initial values. It makes UpdateCanSave
        /// skip its work, so CanSave is worked out once at the end instead of after each
        /// assignment.
        /// </summary>
        private bool _isSetup;
        private bool _isLatching;

        #endregion

        #region Constructors

        public SipDynamicIntercomSettings(SipDynamicIntercomSpeedDialModel viewModel, ICloudHubService cloudHubService,
            IRestCallService restcallService, INotificationService notificationService)
        {
            _restcallService = restcallService;
            _notificationService = notificationService;
            ViewModel = viewModel;
            // The latching option is offered only when the cloud hub reports at least one device.
            ShowLatchingOption = cloudHubService.GetDevices().Any();
            Setup(viewModel.ButtonLabel, viewModel.IsLatching);
        }

        #endregion

        #region Properties

        public SipDynamicIntercomSpeedDialModel ViewModel
        {
            get { return _viewModel; }
            set
            {
                SetProperty(ref _viewModel, value);
            }
        }

        public bool ShowLatchingOption { get; set; }

        public string Label
        {
            get { return _label; }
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
            get { return _isLatching; }
            set
            {
                if (SetProperty(ref _isLatching, value))
                {
                    UpdateCanSave();
                }
            }
        }

        #endregion

        #region Public Methods

        public override async Task Save()
        {
            if (!CanSave)
            {
                return;
            }

            // Every save sends the label and the latching flag together, even when only one of
            // them changed. bool.ToString gives "True" or "False" for the isLatching entry.
            var queryString = new Dictionary<string, string>
            {
                {"id", ViewModel.C9RefNum},
                {"isLatching", IsLatching.ToString()},
                {"label", Label},
                {"cmd", "sipDialPlanAppearance"},
                {"action", "sip"}
            };

            var response = await _restcallService.PutAsync<SipDynamicIntercomStaticButton>(queryString);
            if (response.IsSuccessStatusCode)
            {
                ViewModel.ApplySettings(this);
            }
            else
            {
                _notificationService.Publish("The settings failed to apply. Please try again.");
            }
        }

        public override void RevertLabel()
        {
            Label = ViewModel.ButtonLabel;
        }

        #endregion

        #region Private Methods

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

            // Worked example: the view model has label "Desk" and is not latching. The user ticks
            // latching and leaves the label as "Desk". The label clause is false, but the latching
            // clause makes canSave true. A blank label never counts as a change.
            var canSave = (!string.IsNullOrWhiteSpace(_label) && !_label.Equals(ViewModel.ButtonLabel))
                          || _isLatching != ViewModel.IsLatching;

            if (canSave != CanSave)
            {
                CanSave = canSave;
            }

            // Even with a pending change, saving stays blocked while the label has characters
            // outside the allowed set.
            if (CanSave)
            {
                CanSave = Label.IsAlphaNumericWhiteSpaceSpecialChars();
            }
        }

        #endregion
    }
}
