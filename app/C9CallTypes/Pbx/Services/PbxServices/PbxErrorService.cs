/*
 * Shows PBX errors by storing the message in a bindable property, sending it to the notification
 * service and logging it; exclusive-mode error events from the event aggregator go through the
 * same path.
 */
namespace C9CallTypes.Pbx.Services.PbxServices
{
	#region

	using C9CallTypes.Pbx.Contracts.Services.PbxServices;
	using C9CallTypes.Pbx.Events;
	using C9CallTypes.Pbx.Services.DialPadService;
	using C9Logging.Contracts;
	using DrameNix.Common.Components.Notifications;
	using DrameNix.Common.Events;
	using Prism.Events;
	using Prism.Mvvm;

	#endregion

	public class PbxErrorService : BindableBase, IPbxErrorService
	{
		private readonly ILogService _logService;
		private readonly IFlyoutManager _flyoutManager;
		private readonly ICallProgressService _callProgressService;
		private readonly INotificationService _notificationService;

		public PbxErrorService(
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

			eventAggregator.GetEvent<PbxExclusiveModeError>().Subscribe(m =>
			{
				ShowError(m);
			});
		}

		public void ShowError(
			string message,
			bool allowToast = false,
			string buttonLabel = "")
		{
			Message = message;
			// Every error uses the same title, and the default empty button label produces the
			// text "Button: ".
			_notificationService.ToastOrPublish(message, NotificationLevel.Error, "Redial Failed", $"Button: {buttonLabel}", allowToast: allowToast);
			_logService.Error("Pbx Error: " + message);
		}

		public void CloseError()
		{
			// Closing only dismisses the dialog flyout; Message keeps the last error text.
			_flyoutManager.CloseFlyout(FlyoutLocation.Dialog);
		}

		public string Message
		{
			get => _message;
			private set => SetProperty(ref _message, value);
		}

		private string _message;
	}
}
