/*
 * Runs the firmware check and upgrade flow for a CloudHub device and exposes its progress as
 * bindable text for a view and as rows rendered on the device itself. Init must run first: it
 * stores the client, builds the page, opens the device controller and calls StartUpgrade, which
 * either ends straight away through Login or stops at InstallRequired until one of the three
 * commands is invoked. Upgrade takes one of two paths: device events feeding
 * SetStatus(BootloaderInstallProgress), or display, display and CPU steps run in turn, followed by
 * waiting for the device to reconnect (PostInstall or PostInstallFailed). SetFailure allows one
 * automatic retry, and Complete logs off the service and notifies the client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.ErrorHandling;
using Prism.Commands;
using Prism.Mvvm;
using QuabeVia.Components.Settings.CloudHub;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    public class CloudHubFirmwareService : BindableBase, ICloudHubFirmwareService, ICloudHubFirmwareAwareService
    {
        private readonly ICloudHubService _cloudHubService;
	    private readonly ITaskFactory _taskFactory;
        private readonly ICloudHubFirmwareLoggingService _firmwareLoggingService;
        private readonly IDispatcherProvider _dispatcherProvider;
		private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private readonly ICloudHubVersionMismatchSettingsViewModel _cloudHubVersionMismatchSettingsViewModel;
        /// <summary>
        /// Taken from the service in Init, so every member that touches it needs Init to have run.
        /// </summary>
        private ICloudHubDeviceController _cloudHubDeviceController;
        /// <summary>
        /// Client told of completion by Complete; it stays null until Init sets it.
        /// </summary>
        private ICloudHubFirmwareAware _client;
        private string _displayOneVersion = null;
        private string _displayTwoVersion = null;
        private string _ioVersion = null;
        /// <summary>
        /// Page built anew on each Init; UpdateMessage and UpdateTargetMessage write into its rows
        /// before it is rendered on the device.
        /// </summary>
        private CloudHubFirmwareModePage _page;
        private string _title;
        private string _status;
        private string _plug;
        private FirmwareStatus _installStatus;
        /// <summary>
        /// Count of Upgrade attempts since Init; SetFailure reads it to decide between retrying and
        /// giving up.
        /// </summary>
        private int _retry = 0;
        /// <summary>
        /// Holds the 10-second failure timer started by PostInstallFailed; PostInstall cancels it
        /// when the device reconnects in time.
        /// </summary>
        private CancellationTokenSource _registrationCancellationTokenSource;
        private string _statusNoteLine1;
        private string _statusNoteLine2;
        
        public CloudHubFirmwareService(ICloudHubService cloudHubService, ITaskFactory taskFactory, ICloudHubFirmwareLoggingService firmwareLoggingService, 
            IDispatcherProvider dispatcherProvider, IApplicationSettingsCacheService applicationSettingsCacheService,
            ICloudHubVersionMismatchSettingsViewModel cloudHubVersionMismatchSettingsViewModel)
        {
            _cloudHubService = cloudHubService;
            _taskFactory = taskFactory;
            _firmwareLoggingService = firmwareLoggingService;
            _dispatcherProvider = dispatcherProvider;
            _applicationSettingsCacheService = applicationSettingsCacheService;
            _cloudHubVersionMismatchSettingsViewModel = cloudHubVersionMismatchSettingsViewModel;
            // Each command runs an async lambda, so the command returns once the first await
            // yields, not when the step ends.
            UpgradeCommand = new DelegateCommand(async () => await Upgrade());
            LoginCommand = new DelegateCommand(async () => await Login());
            UpgradeLaterAndLoginCommand = new DelegateCommand(async () => await UpgradeLaterAndLogin());
		}

		public DelegateCommand UpgradeCommand { get; }
        public DelegateCommand LoginCommand { get; }
        public DelegateCommand UpgradeLaterAndLoginCommand { get; }

        /// <summary>
        /// Set by SetStatus at the end of every status change, and also inside the ConfirmInstalled
        /// case.
        /// </summary>
        public FirmwareStatus InstallStatus
        {
            get
            {
                return _installStatus;
            }
            set
            {
                SetProperty(ref _installStatus, value);
            }
        }

        public string Title
        {
            get
            {
                return _title;
            }
            private set
            {
                SetProperty(ref _title, value);
            }
        }

        public string Status
        {
            get
            {
                return _status;
            }
            private set
            {
                SetProperty(ref _status, value);
            }
        }

        public string StatusNoteLine1
        {
            get
            {
                return _statusNoteLine1;
            }
            private set
            {
                SetProperty(ref _statusNoteLine1, value);
            }
        }

        public string StatusNoteLine2
        {
            get
            {
                return _statusNoteLine2;
            }
            private set
            {
                SetProperty(ref _statusNoteLine2, value);
            }
        }

        public string Plug
        {
            get
            {
                return _plug;
            }
            private set
            {
                SetProperty(ref _plug, value);
            }
        }

        public string DisplayOneVersion
        {
            get
            {
                return _displayOneVersion;
            }
            private set
            {
                SetProperty(ref _displayOneVersion, value);
            }
        }

        public string DisplayTwoVersion
        {
            get
            {
                return _displayTwoVersion;
            }
            private set
            {
                SetProperty(ref _displayTwoVersion, value);
            }
        }

        public string IoVersion
        {
            get
            {
                return _ioVersion;
            }
            private set
            {
                SetProperty(ref _ioVersion, value);
            }
        }

        /// <summary>
        /// Handler for the controller's FirmwareStepUpdate event on the bootloader path; it maps
        /// device progress onto FirmwareStatus and blocks on the async calls because the handler is
        /// synchronous.
        /// </summary>
        private void SetStatus(BootloaderInstallProgress status)
        {
            switch (status)
            {
                case BootloaderInstallProgress.StartDisplayOne:
                    SetStatus(FirmwareStatus.DisplayOneStep).Wait();
                    break;
                case BootloaderInstallProgress.StartCpu:
                    SetStatus(FirmwareStatus.CpuStep).Wait();
                    break;
                case BootloaderInstallProgress.CpuFinish:
                    // When the CPU step ends, the versions are read again: a remaining mismatch
                    // shows UpgradeFailed, otherwise UpgradeSucceeded.
                    if (IsUpgradeRequired().Result)
                    {
                        SetStatus(FirmwareStatus.UpgradeFailed).Wait();
                    }
                    else
                    {
                        SetStatus(FirmwareStatus.UpgradeSucceeded).Wait();
                    }
                    break;
                case BootloaderInstallProgress.StartDisplayTwo:
                    SetStatus(FirmwareStatus.DisplayTwoStep).Wait();
                    break;
				case BootloaderInstallProgress.UpgradeFailed:
					// A failure reported by the device goes straight to UpgradeFailed and does not
					// pass through SetFailure or its retry count.
					_firmwareLoggingService.Log(new FirmwareLogMessage(ErrorLevel.Error, $"Upgrade Failed, retrying")).Wait();
					SetStatus(FirmwareStatus.UpgradeFailed).Wait();
					break;
            }
        }
		
        /// <summary>
        /// Entry point of the flow. It resets the retry count and shows "Pending..." until real
        /// versions are read.
        /// </summary>
        public async Task Init(ICloudHubFirmwareAware client)
        {
            _retry = 0;
            DisplayOneVersion = "Pending...";
            DisplayTwoVersion = "Pending...";
            IoVersion = "Pending...";

            _client = client;
            _page = new CloudHubFirmwareModePage(_cloudHubService);

             // Settings are loaded on demand because LoginSettings is read below and
             // FirmwareSettings is read in IsUpgradeRequired.
             if (!_applicationSettingsCacheService.IsLoaded)
             {
                _applicationSettingsCacheService.Load();
             }

            _cloudHubDeviceController = _cloudHubService.CloudHubDeviceController;
            // Log entries are tagged with the logged-in user name, or "Unknown" when there are no
            // login settings.
            _firmwareLoggingService.Init(_applicationSettingsCacheService.LoginSettings?.UserName ?? "Unknown");
            
            await _firmwareLoggingService.Log(new FirmwareLogMessage(ErrorLevel.Error, "Starting Firmware Upgrade"));

            // The controller is opened before StartUpgrade checks IsConnected.
            _cloudHubDeviceController.TryOpenForFirmwareUpgrade();	

            await StartUpgrade();
        }

        /// <summary>
        /// With the hub connected, it waits two seconds, compares versions, and then either logs in
        /// or asks for an install, flagging the mismatch on the controller. Without a connection it
        /// logs which devices failed and logs in anyway.
        /// </summary>
        private async Task StartUpgrade()
        {
            if (_cloudHubDeviceController.IsConnected)
            {
                await Task.Delay(TimeSpan.FromSeconds(2));
                await SetStatus(FirmwareStatus.Checking);

                if (!await IsUpgradeRequired())
                {
                    _cloudHubDeviceController.IsVersionMismatch = false;
                    await Login();
                }
                else
                {
                    _cloudHubDeviceController.IsVersionMismatch = true;
                    await SetStatus(FirmwareStatus.InstallRequired);
                }

                // Settings setup is queued in both connected outcomes: after Login, and while the
                // install prompt is showing.
                _cloudHubService.QueueCloudHubSettingsSetup(_cloudHubDeviceController);
            }
            else
            {
                var disconnectedDevices = new List<ICloudHubDevice>();
                disconnectedDevices.AddRange(_cloudHubDeviceController.GetDisplayDevices().Where(d => !d.IsConnected));

                var io = _cloudHubDeviceController.GetIODevice();
                if (io != null && !io.IsConnected)
                {
                    disconnectedDevices.Add(io);
                }
                // Per-device lines are written only when the disconnected count is not three. For
                // example, one unreachable display gives a count of 1 and logs that display, while
                // three disconnected devices log only the line that follows.
                if (disconnectedDevices.Count != 3)
                {
                    await _firmwareLoggingService.Log(new FirmwareLogMessage(ErrorLevel.Error, "Devices issue, some devices could not be connected"));
                    foreach (var disconnectedDevice in disconnectedDevices)
                    {
                        if (disconnectedDevice is CloudHubDisplayDevice display)
                            await _firmwareLoggingService.Log(new FirmwareLogMessage(ErrorLevel.Error, $"Devices issue, {display.Device} could not be connected"));
                        else if (disconnectedDevice is CloudHubIODevice)
                            await _firmwareLoggingService.Log(new FirmwareLogMessage(ErrorLevel.Error, "Devices issue, IO could not be connected"));
                    }
                }

                await _firmwareLoggingService.Log(new FirmwareLogMessage(ErrorLevel.Error, $"CloudHub not detected"));
                await Login();
            }
        }

        private async Task Upgrade()
        {
            // Handlers from an earlier attempt are removed first so that a retry does not attach
            // PostInstall twice.
            _cloudHubDeviceController.OnConnected -= PostInstall;
            _cloudHubDeviceController.OnConnectedFailed -= PostInstallFailed;
        
            _retry++;
            await SetStatus(FirmwareStatus.Upgrading);

			// The third dot-separated part of the CPU version chooses the path. For example,
			// "2.0.30" gives 30, so the bootloader path runs, while "2.0.12" gives 12, so the
			// step-by-step path runs. A part that is not a number leaves ioVersion at 0.
			int.TryParse(IoVersion.Split('.')[2], out int ioVersion);
			if (ioVersion >= 30)
			{
				// From here on, progress and the final result arrive through FirmwareStepUpdate
				// events handled by SetStatus(BootloaderInstallProgress), not through this method.
				_cloudHubDeviceController.FirmwareStepUpdate += SetStatus;

				await _cloudHubDeviceController.RebootToBootloader(VirtualDevice.DisplayOne);
			}
			else
			{
				// The steps run in a fixed order (display one, display two, CPU), and the first
				// failing step hands over to SetFailure.
				if (!await UpdateDisplay(VirtualDevice.DisplayOne))
				{
					await SetFailure();
					return;
				}

				if (!await UpdateDisplay(VirtualDevice.DisplayTwo))
				{
					await SetFailure();
					return;
				}

				if (await UpdateCpu())
				{
					// After a seven-second wait, the reconnect handlers are attached: PostInstall
					// if the device connects again, PostInstallFailed if the connection fails.
					await Task.Delay(TimeSpan.FromSeconds(7));

					_cloudHubDeviceController.OnConnected += PostInstall;
					_cloudHubDeviceController.OnConnectedFailed += PostInstallFailed;

					await SetStatus(FirmwareStatus.ConfirmInstalled);

					// A version override is cleared once installed, so later checks read the
					// versions the device reports.
					if (!string.IsNullOrEmpty(_applicationSettingsCacheService?.FirmwareSettings?.OverrideFirmwareVersion))
					{
						_applicationSettingsCacheService.FirmwareSettings.OverrideFirmwareVersion = null;
						_applicationSettingsCacheService.Save();
					}
				}
				else
				{
					await SetFailure();
				}
			}
        }

        /// <summary>
        /// The retry rule: _retry is 1 after the first Upgrade, so the first failure shows
        /// RetryingUpgrade, waits 5 seconds and calls Upgrade again. That raises _retry to 2, so a
        /// second failure ends at UpgradeFailed.
        /// </summary>
        private async Task SetFailure()
        {
            
            if (_retry > 1)
            {
                await _firmwareLoggingService.Log(new FirmwareLogMessage(ErrorLevel.Error, $"Upgrade Failed, Device Unusable"));
                await SetStatus(FirmwareStatus.UpgradeFailed);
            }
            else
            {
                await _firmwareLoggingService.Log(new FirmwareLogMessage(ErrorLevel.Error, $"Upgrade Failed, retrying"));
                await SetStatus(FirmwareStatus.RetryingUpgrade);
                await _taskFactory.Delay(TimeSpan.FromSeconds(5));
                await Upgrade();
            }
        }

        /// <summary>
        /// Ends the flow without an upgrade. It detaches every device handler, clears the status,
        /// refreshes the current mode, then calls Complete.
        /// </summary>
        private async Task Login()
        {
            _cloudHubDeviceController.OnConnected -= PostInstall;
            _cloudHubDeviceController.OnConnectedFailed -= PostInstallFailed;
            _cloudHubDeviceController.OnConnectionLost -= CloudHubRemoved;
            await SetStatus(FirmwareStatus.None);
            _cloudHubService.ModeFactory.CurrentMode.RefreshAll(_cloudHubService);
            Complete();
        }

        /// <summary>
        /// Like Login, except that it leaves the controller flagged as mismatched and does not
        /// refresh the mode.
        /// </summary>
        private async Task UpgradeLaterAndLogin()
        {
            _cloudHubDeviceController.OnConnected -= PostInstall;
           _cloudHubDeviceController.OnConnectedFailed -= PostInstallFailed;
            _cloudHubDeviceController.OnConnectionLost -= CloudHubRemoved;
            await SetStatus(FirmwareStatus.None);
            _cloudHubDeviceController.IsVersionMismatch = true;
            Complete();
        }

        /// <summary>
        /// Runs when the device reconnects after a CPU upgrade. It detaches both handlers so it
        /// runs only once and cancels any pending failure timer, then re-reads the versions: a
        /// match gives UpgradeSucceeded, otherwise SetFailure.
        /// </summary>
        private void PostInstall()
        {
            _cloudHubDeviceController.OnConnectedFailed -= PostInstallFailed;
            _cloudHubDeviceController.OnConnected -= PostInstall;
            _registrationCancellationTokenSource?.Cancel();

            if (!IsUpgradeRequired().Result)
            {
                SetStatus(FirmwareStatus.UpgradeSucceeded).Wait();
                _cloudHubDeviceController.IsVersionMismatch = false;
            }
            else
            {
                SetFailure().Wait();
            }
        }
       

        /// <summary>
        /// Each failed reconnect starts a new 10-second timer and cancels the previous one.
        /// OnConnected stays attached, so a later successful connection still reaches PostInstall
        /// and cancels the timer before UpgradeFailed is shown.
        /// </summary>
        private void PostInstallFailed()
        {
            _cloudHubDeviceController.OnConnectedFailed -= PostInstallFailed;

            _registrationCancellationTokenSource?.Cancel();
            _registrationCancellationTokenSource = null;
            _registrationCancellationTokenSource = new CancellationTokenSource();
           

            // The task keeps its own source, so replacing the field for a newer timer does not
            // change which token this task checks.
            var localCancellationTokenSource = _registrationCancellationTokenSource;
            _taskFactory.StartNew(_ =>
                {
                    try
                    {
                        _taskFactory.Delay(TimeSpan.FromSeconds(10), localCancellationTokenSource.Token)
                            .Wait(localCancellationTokenSource.Token);

                        // The status change is posted to the dispatcher, and the cancellation
                        // check runs again there because PostInstall may have cancelled while the
                        // call was queued.
                        _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // Shows UpgradeFailed only when cancellation has not been requested.
                            if (!localCancellationTokenSource.IsCancellationRequested)
                            {
                                SetStatus(FirmwareStatus.UpgradeFailed).Wait(localCancellationTokenSource.Token);
                            }
                        }));
                    }
                    catch (TaskCanceledException)
                    {
                        
                    }
                    catch (Exception e)
                    {
                        _firmwareLoggingService.Log(new FirmwareLogMessage(ErrorLevel.Error, "Exception raised during PostInstall", e)).Wait();
                    }
                    
                },
                TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Central state switch. It logs the change, sets the view text, writes messages into the
        /// page rows, renders the page on the device for most states, and finally records
        /// InstallStatus.
        /// </summary>
        private async Task SetStatus(FirmwareStatus status)
        {
            await _firmwareLoggingService.Log(new FirmwareLogMessage(ErrorLevel.Error, $"Switching status {status}"));
            switch (status)
            {
                case FirmwareStatus.Connecting:
                    Title = string.Format("Connecting to CloudHub");
                    Status = string.Format("Please wait while we connect to the CloudHub");
                    break;

                case FirmwareStatus.Checking:
                    Title = string.Format("Checking CloudHub Firmware");
                    Status = string.Format("Please wait while we check the firmware on the CloudHub");
                    break;

                case FirmwareStatus.InstallRequired:
                    Title = string.Format("A new version of CloudHub is available");
                    Status = string.Format("Please upgrade your Firmware");
                    StatusNoteLine1 = "Note: Both DORBEDEX Trader and CloudHub will be unavailable during the update.";
                    StatusNoteLine2 = "The CloudHub will be unavailable until it is updated.";
                    // While the install prompt is showing, unplugging the hub ends the flow
                    // through CloudHubRemoved. The Upgrading case detaches this again so that a
                    // dropped connection during an upgrade does not call Complete.
                    _cloudHubDeviceController.OnConnectionLost += CloudHubRemoved;
                    break;

                case FirmwareStatus.Upgrading:
                    Plug = "Do not unplug the CloudHub while it updates, doing so will damage the device";
                    _cloudHubDeviceController.OnConnectionLost -= CloudHubRemoved;
                    Title = string.Format("Updating CloudHub Software");
                    Status = string.Format("Dalmemex Version " + IoVersion);
                    UpdateTargetMessage(FirmwareStatusLevel.Info, Status);
                    UpdateMessage(FirmwareStatusLevel.Alert, "Firmware Update", FirmwareStatusLevel.Alert, "DO NOT UNPLUG");
                    _cloudHubService.ModeFactory.CurrentMode.Render(_cloudHubService, _page);
                    break;

                case FirmwareStatus.DisplayOneStep:
                case FirmwareStatus.DisplayTwoStep:
                case FirmwareStatus.CpuStep:
                    Title = string.Format("Updating CloudHub Software");
                    Status = string.Format("Dalmemex Version " + IoVersion);
                    UpdateMessage(FirmwareStatusLevel.Alert, "Firmware Update", FirmwareStatusLevel.Alert, "Do NOT Unplug");
                    _cloudHubService.ModeFactory.CurrentMode.Render(_cloudHubService, _page);
                    break;

                case FirmwareStatus.ConfirmInstalled:
                    UpdateMessage(FirmwareStatusLevel.Info, "Firmware Updated", FirmwareStatusLevel.Alert, "Please Powercycle");
                    _cloudHubService.ModeFactory.CurrentMode.Render(_cloudHubService, _page);
                    // The power-cycle message is rendered and given two seconds on the device
                    // before ForceClose closes it.
                    await _taskFactory.Delay(TimeSpan.FromSeconds(2));
                    _cloudHubDeviceController.ForceClose();
                    Title = string.Format("Your CloudHub device has been updated");
                    Status = $"To complete the upgrade process, please disconnect the power supply form the CloudHub for 10 seconds, then plug in again to use the device.";
                    Plug = null;
                    InstallStatus = status;
                    break;

                case FirmwareStatus.UpgradeSucceeded:
                    Title = $"Dalmemex Version {IoVersion} was successfully installed";
                    Status = "Thank you for installing the latest update.";
                    Plug = null;
                    UpdateTargetMessage(FirmwareStatusLevel.Info, $"Dalmemex Version {_cloudHubService.CloudHubFirmwareVersion}");
                    UpdateMessage(FirmwareStatusLevel.None, "", FirmwareStatusLevel.Info, "Complete");
                    _cloudHubService.ModeFactory.CurrentMode.Render(_cloudHubService, _page);
                    _cloudHubDeviceController.IsVersionMismatch = false;
                    break;

                case FirmwareStatus.RetryingUpgrade:
                    Title = "CloudHub upgrade Failed";
                    Status = "An error has occurred while updating your CloudHub. The CloudHub upgrade process will restart automatically.";
                    Plug = "Do not unplug the CloudHub while it updates, doing so will damage the device";
                    UpdateMessage(FirmwareStatusLevel.Warning, "Firmware Update", FirmwareStatusLevel.Alert, "DO NOT UNPLUG");
                    _cloudHubService.ModeFactory.CurrentMode.Render(_cloudHubService, _page);
                    break;

                case FirmwareStatus.UpgradeFailed:
                    Title = "CloudHub upgrade Failed";
                    Status = null; 
                    Plug = null;
                    UpdateMessage(FirmwareStatusLevel.None, string.Empty, FirmwareStatusLevel.Alert, "Device is unusable");
                    _cloudHubService.ModeFactory.CurrentMode.Render(_cloudHubService, _page);
                    break;

                default:
                    break;
            }
            InstallStatus = status;
        }

        private void CloudHubRemoved()
        {
            Complete();
        }

        /// <summary>
        /// Returns false without reading versions when the controller reports it cannot upgrade.
        /// Otherwise all three versions come either from the settings override or from the device,
        /// and the current and needed versions are published to the mismatch view model.
        /// </summary>
        private async Task<bool> IsUpgradeRequired()
        {
            if (!_cloudHubService.CloudHubDeviceController.CanUpgrade) return false;

            await _firmwareLoggingService.Log(new FirmwareLogMessage(ErrorLevel.Error, "Checking Firmware Version"));
            var version = _applicationSettingsCacheService.FirmwareSettings.OverrideFirmwareVersion;

            string mainCpuVersion;

            if (!string.IsNullOrEmpty(version))
            {
                mainCpuVersion = version;
                SetFirmwareVersions(version, version, version);
            }
            else
            {
                var (displayOneFwVersion, displayTwoFwVersion, mainCpuFwVersion) =
                    await _cloudHubService.GetVersions(_cloudHubDeviceController);
                mainCpuVersion = mainCpuFwVersion;
                SetFirmwareVersions(displayOneFwVersion, displayTwoFwVersion, mainCpuFwVersion);
            }

            await _firmwareLoggingService.Log(new FirmwareLogMessage(ErrorLevel.Error, "Main Cpu Version " + mainCpuVersion));
            var requiredVersion = await _cloudHubService.GetRequiredFirmware();
            _cloudHubVersionMismatchSettingsViewModel.CurrentFirmwareVersion = mainCpuVersion;
            _cloudHubVersionMismatchSettingsViewModel.NeededFirmwareVersion = requiredVersion;

            // An upgrade is required when no required version is known or the CPU version differs.
            // For example, "2.0.31" against a required "2.0.31" gives false, and against "2.0.32"
            // gives true.
            return requiredVersion == string.Empty || IoVersion != requiredVersion;
        }

        private void SetFirmwareVersions(string displayOneFwVersion, string displayTwoFwVersion, string mainCpuFwVersion)
        {
            DisplayOneVersion = displayOneFwVersion;
            DisplayTwoVersion = displayTwoFwVersion;
            IoVersion = mainCpuFwVersion;
        }

        /// <summary>
        /// Exceptions from the LCD upgrade are logged and turned into false. The step status is set
        /// again after the attempt so the page is rendered a second time.
        /// </summary>
        private async Task<bool> UpdateDisplay(VirtualDevice device)
        {
            await SetStatus(device == VirtualDevice.DisplayOne ? FirmwareStatus.DisplayOneStep : FirmwareStatus.DisplayTwoStep);
            await _firmwareLoggingService.Log(new FirmwareLogMessage(ErrorLevel.Error, $"Updating Display {device}"));
            var result = false;

            try
            {
                result = await _cloudHubDeviceController
                    .UpgradeLcd(device, _cloudHubService.LcdFirmwareFile, _cloudHubService.LcdBootloaderFile);
            }
            catch (Exception e)
            {
                await _firmwareLoggingService.Log(new FirmwareLogMessage(ErrorLevel.Debug, $"Updating Display {device}", e));
            }
            
            await SetStatus(device == VirtualDevice.DisplayOne ? FirmwareStatus.DisplayOneStep : FirmwareStatus.DisplayTwoStep);
            return result;
        }

        /// <summary>
        /// Same pattern for the CPU: an exception is logged at Debug level and reported as false.
        /// </summary>
        private async Task<bool> UpdateCpu()
        {
            await SetStatus(FirmwareStatus.CpuStep);
            var result = false;

            try
            {
                result = await _cloudHubDeviceController
                    .UpgradeCpu(_cloudHubService.CpuFirmwareFile, _cloudHubService.CpuBootloaderFile);
            }
            catch (Exception e)
            {
                await _firmwareLoggingService.Log(new FirmwareLogMessage(ErrorLevel.Debug, "Updating Main Cpu", e));
            }
            
            return result;
        }

        /// <summary>
        /// Logs off the service and notifies the client, if Init has set one.
        /// </summary>
        public void Complete()
        {
            _cloudHubService.OnLogOff();
            _client?.Complete();
        }

        private void UpdateMessage(FirmwareStatusLevel buttonOneLevel, string buttonOneMessage,
           FirmwareStatusLevel buttonTwoLevel, string buttonTwoMessage)
        {
            // The two button messages live in the seventh and eighth rows, so the page needs at
            // least eight rows. A row of another type is left as it is.
            var rows = _page.Rows.Skip(6).ToList();
            if (rows[0] is CloudHubFirmwareModeCallWellPageRow buttonOne)
            {
                buttonOne.UpdateRow(buttonOneLevel, buttonOneMessage);
            }

            if (rows[1] is CloudHubFirmwareModeCallWellPageRow buttonTwo)
            {
                buttonTwo.UpdateRow(buttonTwoLevel, buttonTwoMessage);
            }
        }

        /// <summary>
        /// Writes into the first row, and does nothing when there are no rows or the first row is
        /// of another type.
        /// </summary>
        private void UpdateTargetMessage(FirmwareStatusLevel buttonOneLevel, string buttonOneMessage)
        {
            (_page.Rows.FirstOrDefault() as CloudHubFirmwareModeCallWellPageRow)?.UpdateRow(buttonOneLevel,
                buttonOneMessage);
        }
    }
}
