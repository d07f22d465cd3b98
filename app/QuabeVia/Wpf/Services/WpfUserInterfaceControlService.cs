/*
 * Carries out user interface control requests in WPF: opening settings, asking whether toasts
 * should show, showing the BoxOn dialog and awaiting its answer, and shutting down or exiting the
 * application. Most requests are one-line handoffs to the main view model or the shell visibility
 * service. The BoxOn dialog is opened by publishing an event and then waiting on a completion
 * source that the dialog's view model holds.
 */
using System.Threading.Tasks;
using System.Windows;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Wpf;
using C9CallTypes.CloudDialTone.Wpf.Model;
using C9Logging.Contracts;
using DrameNix.Common;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Events;
using DrameNix.Common.UserInterfaceControl;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.DialBoard;
using QuabeVia.Components.DialBoard.Button.AdvancedSettings;
using Prism.Events;
using Prism.Ioc;
using System;
using DrameNix.Common.Components;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.RecordingIndicator;

namespace QuabeVia.Wpf.Services
{
    public class WpfUserInterfaceControlService : IUserInterfaceControlService
    {
        private readonly ILogService _logService;
        private readonly IContainerProvider _containerProvider;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Lazy defers each of these resolves until Value is first read, so building this service
        /// does not build the main view model, shell visibility, recording indicator or system
        /// service.
        /// </summary>
        private readonly Lazy<IMainViewModel> _mainViewModel;
        private readonly Lazy<IShellVisibilityService> _shellVisibilityService;
        private readonly Lazy<IRecordingIndicatorService> _recordingIndicatorService;
        private readonly Lazy<ISystemService> _systemService;

        public WpfUserInterfaceControlService(
            ILogService logService,
            IContainerProvider containerProvider,
            IEventAggregator eventAggregator,
            Lazy<IMainViewModel> mainViewModel,
            Lazy<IShellVisibilityService> shellVisibilityService,
            Lazy<IRecordingIndicatorService> recordingIndicatorService,
            Lazy<ISystemService> systemService)
        {
            _logService = logService;
            _containerProvider = containerProvider;
            _eventAggregator = eventAggregator;
            _mainViewModel = mainViewModel;
            _shellVisibilityService = shellVisibilityService;
            _recordingIndicatorService = recordingIndicatorService;
            _systemService = systemService;
        }

        public void OpenSettings() => _mainViewModel.Value.CloseOpenInterfacesAndChangeView(_mainViewModel.Value.SettingsViewModel);

        public bool DisplayToastForNotification() => _shellVisibilityService.Value.DisplayToastForNotification();

        public async Task<BoxOnInfo> CreateBoxOnInfoDialogAsync(ICdtExtensionAppearanceModel preferredAppearance)
        {
            BoxOnInfo boxOnInfo = null;

            // The view model is resolved afresh on every call. If the container yields null, the
            // pattern fails and the method returns null without opening a window.
            if (_containerProvider.Resolve<IBoxOnViewModel>() is { } boxOnViewModel)
            {
                var boxOnInfoCompletion = new TaskCompletionSource<BoxOnInfo>();

                // The view model receives the completion source so it can supply the result; a
                // null appearance or a null ButtonLabel becomes an empty label.
                boxOnViewModel.Init(boxOnInfoCompletion, preferredAppearance?.ButtonLabel ?? string.Empty);

                _eventAggregator.GetEvent<OpenChildWindow>().Publish(typeof(BoxOnView));
                // Resumes only after the completion source gets a result. If the source is
                // cancelled or faulted, the await throws and no value is returned.
                await boxOnInfoCompletion.Task;

                if (boxOnInfoCompletion.Task.IsCompleted)
                    boxOnInfo = boxOnInfoCompletion.Task.Result;
            }

            return boxOnInfo;
        }

        public void ShutDownApplication(ExitFrom exitFrom)
        {
            // The compliance record, with the pending and processing upload counts and the machine
            // name as string properties, is written before shutdown starts.
            new LogEventBuilder(_logService).Message($"Compliance Report on Trader Shutdown: {exitFrom}.")
            .Property("TotalRecordings", _recordingIndicatorService.Value.PendingUploadCount.ToString())
            .Property("ProcessingRecordings", _recordingIndicatorService.Value.ProcessingUploadCount.ToString())
            .Property("MachineName", _systemService.Value.GetMachineName())
            .Info();

            // Ends WPF directly with exit code 0, whereas ExitApplicationAsync hands the exit to
            // the shell visibility service.
            Application.Current.Shutdown(0);
        }

        public Task ExitApplicationAsync(ExitFrom exitFrom) => _shellVisibilityService.Value.ExitApplicationAsync(exitFrom);
    }
}
