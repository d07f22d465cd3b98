/*
 * Reports PBX errors: it stores the latest message for binding, hands the message to the
 * notification service as an error, and writes it to the log. Exclusive-mode error events from the
 * event aggregator go through the same path.
 */
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Events;
using DrameNix.Common.Pbx;
using DrameNix.Contracts;
using Prism.Events;
using Prism.Mvvm;
using C9Logging.Contracts;


namespace DalbeDex.Common.Components.Services.PbxServices
{
    public class PbxErrorService : BindableBase, IPbxErrorService
    {
        private readonly ILogService                     _logService;
        private readonly IFlyoutManager                  _flyoutManager;
        private readonly ICallProgressService            _callProgressService;
        private readonly INotificationService            _notificationService;
        private          string                _message;

        public PbxErrorService (
            ILogService logService,
            IFlyoutManager flyoutManager,
            IEventAggregator eventAggregator,
            ICallProgressService callProgressService,
            INotificationService notificationService)
        {
            _logService = logService;
            _flyoutManager = flyoutManager;
            _callProgressService = callProgressService;
            _notificationService = notificationService;

            // Event messages use ShowError's defaults, so no toast is allowed and the button label
            // is empty.
            eventAggregator.GetEvent<PbxExclusiveModeError>().Subscribe(
                m => { ShowError(m); });
        }

        /// <summary>
        /// The notification always has the title "Redial Failed" and a body of "Button: " plus the
        /// label, which is just "Button: " with the default label.
        /// </summary>
        public void ShowError (string message, bool allowToast = false, string buttonLabel = "")
        {
            Message = message;

            //Display notification for Redial Error
            _notificationService.ToastOrPublish(message, NotificationLevel.Error,
                "Redial Failed", "Button: " + buttonLabel,
                true, false, false, null, allowToast);

            _logService.Error("Pbx Error: " + message);
        }

        /// <summary>
        /// Only closes the flyout; Message keeps the last error.
        /// </summary>
        public void CloseError () =>
            _flyoutManager.CloseFlyout(FlyoutLocation.PbxError);

        public string Message
        {
            get => _message;
            // Only ShowError sets it, and PropertyChanged is raised only when the text changes.
            private set => SetProperty(ref _message, value);
        }
    }
}
