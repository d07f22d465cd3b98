/*
 * A diagnostics view model that shows the application's log, both as filtered entries from the log
 * history service and as raw lines re-read from an events.log file every three seconds. The
 * constructor stores the injected services, wires every command, snapshots the loaded assemblies
 * and starts the background poller. Most Open commands launch a tool and then run CloseCommand,
 * which sets IsOpen to false. Each Display flag setter reinstalls a filter on the shared default
 * view of LogHistory.LogEntries. The CloudHub command fields hold the device and codes that
 * GenericCloudhubCommand sends.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using DalbeDex.Common;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.Events;
using DrameNix.Common.JsonRestApi.Dto;
using DrameNix.Common.SocketObjectMonitor;
using DrameNix.Contracts;
using QuabeVia.Components.DeviceManager;
using QuabeVia.Components.DialPad;
using QuabeVia.Components.VirtualCtiRemoteControl;
using C9ButtonBoard.Contracts;
using C9Theme;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using C9Logging.Contracts;

namespace QuabeVia.Components.ErrorHandling
{
	public class LogMonitorViewModel : BindableBase, ILogMonitorViewModel, IChildWindowViewModel
	{
		private IList<Assembly> _assemblies;
		private bool _isOpen;
		private IList<string> _log;
		private string _peerSocketId;
		private readonly IVirtualCloudHubService _virtualCloudHubService;
		private readonly IDialogService _dialogService;
		private readonly IRestCallService _restCallService;
		private IVirtualCtiRemoteControlService _virtualCtiRemoteControlService;
		/// <summary>
		/// These two fields and _virtualDevice hold the current selections that
		/// GenericCloudhubCommand reads when it executes.
		/// </summary>
		private CloudHubSettings.RegistrationCommandCodes _commandCode;
		private CloudHubSettings.RegistrationCommandCodesLcd _commandCodeLcd;
		private VirtualDevice _virtualDevice;
		public ICommand ClearCommand { get; }
		public ICloudHubService CloudHubService { get; }

		public IList<Assembly> Assemblies {
			get => _assemblies;
			set => SetProperty(ref _assemblies, value);
		}

		/// <summary>
		/// Replaced as a whole by the polling task on each successful read, so bindings see a new
		/// list rather than individual inserts.
		/// </summary>
		public IList<string> Log {
			get => _log;
			set => SetProperty(ref _log, value);
		}

		/// <summary>
		/// All per-level flags start true, so every entry is visible before any setter installs a
		/// filter.
		/// </summary>
		bool _displayTrace = true;
		bool _displayDebug = true;
		bool _displayInfo = true;
		bool _displayWarn = true;
		bool _displayError = true;
		bool _displayFatal = true;

		/// <summary>
		/// Group switches: Infos gates Trace, Debug and Info, and Errors gates Error and Fatal.
		/// Warn is under neither group.
		/// </summary>
		bool _displayInfos = true;
		bool _displayErrors = true;

		public bool CloudhubEnabled { get; }

		public LogMonitorViewModel(ILogService logService, IEnvironmentService environmentService, IVirtualButtonBoardService virtualButtonBoardService, IVirtualCloudHubService virtualCloudHubService, ICloudHubService cloudHubService, IVirtualCtiRemoteControlService virtualCtiRemoteControlService, ISocketObjectMonitorService socketObjectMonitorService, IDialogService dialogService, IEventAggregator eventAggregator, IRestCallService restCallService) {
			CloudHubService = cloudHubService;
			_virtualCloudHubService = virtualCloudHubService;
			_virtualCtiRemoteControlService = virtualCtiRemoteControlService;
			_dialogService = dialogService;
			_restCallService = restCallService;

			LogHistory = logService.LogHistory;
			CloseCommand = new DelegateCommand(() => IsOpen = false);
			// The command can execute only for a non-null entry, and ExecuteMethod checks for null
			// again.
			CopyToClipBoardCommand = new RelayCommand<LogEntry>((e) => {
				ExecuteMethod(e);
			}, (e) => e != null);

			// Unlike CloseCommand, this also sets the environment's ShowDiagnose flag to false.
			HideCommand = new DelegateCommand(async () => {
				IsOpen = false;
				environmentService.ShowDiagnose = false;
			});

			// Running CloseCommand after opening the tool hides this monitor.
			// OpenVirtualCtiRemoteControlCommand below leaves it open.
			OpenVirtualButtonBoardCommand = new DelegateCommand(() => {
				virtualButtonBoardService.Open();
				CloseCommand.Execute(null);
			});

			OpenCloudHubCommand = new DelegateCommand(() => {
				virtualCloudHubService.TryInitializeDevice();
				CloseCommand.Execute(null);
			});

			OpenSocketObjectMonitorCommand = new DelegateCommand(() => {
				socketObjectMonitorService.TryOpen();
				CloseCommand.Execute(null);
			});

			OpenVirtualCtiRemoteControlCommand = new DelegateCommand(() => {
				_virtualCtiRemoteControlService.OpenVirtualBoard();
			});

			OpenPathViewerCommand = new DelegateCommand(() => {
				_dialogService.Show("PathDisplayer", null, null);
				CloseCommand.Execute(null);
			});


			LogOffCommand = new DelegateCommand(() => {
				eventAggregator.GetEvent<ReLogin>().Publish("Invoked from diagnose");
				CloseCommand.Execute(null);
			});

			LogOffMediaCommand = new DelegateCommand(() => {
				eventAggregator.GetEvent<GatewayDisconnectEvent>().Publish();
				CloseCommand.Execute(null);
			});

			// Clears entries in the log history service only. The file-based Log list is refilled
			// on the next poll.
			ClearCommand = new DelegateCommand(() => {
				LogHistory.ClearLogEntries();
			});

			// Looks up the first controller device whose Device equals the selected VirtualDevice
			// and passes null when none matches.
			GenericCloudhubCommand = new DelegateCommand(() => {
				cloudHubService.CloudHubDeviceController.SendArbitraryCommand(cloudHubService.CloudHubDeviceController.Devices.FirstOrDefault((d) => d.Device == VirtualDevice), CommandCode, CommandCodeLcd);
			});

			// A snapshot taken at construction, so assemblies loaded later do not appear.
			Assemblies = AppDomain.CurrentDomain.GetAssemblies().OrderBy(a => a.FullName).ToList();

			CloudhubEnabled = true;
			ReadLogFile();

			// Fills each list with every value of its enum, in the order Enum.GetValues returns
			// them, so a view can offer all choices.
			CommandCodes = new List<CloudHubSettings.RegistrationCommandCodes>();
			foreach (var code in Enum.GetValues(typeof(CloudHubSettings.RegistrationCommandCodes))) {
				CommandCodes.Add((CloudHubSettings.RegistrationCommandCodes)code);
			}
			CommandCodesLcd = new List<CloudHubSettings.RegistrationCommandCodesLcd>();
			foreach (var code in Enum.GetValues(typeof(CloudHubSettings.RegistrationCommandCodesLcd))) {
				CommandCodesLcd.Add((CloudHubSettings.RegistrationCommandCodesLcd)code);
			}
			VirtualDevices = new List<VirtualDevice>();
			foreach (var code in Enum.GetValues(typeof(VirtualDevice))) {
				VirtualDevices.Add((VirtualDevice)code);
			}
		}

		/// <summary>
		/// Builds the path as LocalApplicationData plus a fixed subfolder plus events.log, then
		/// starts a task that re-reads the whole file.
		/// </summary>
		private void ReadLogFile() {
			string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
			string c9Path = Path.Combine(appDataPath, "Dalmemex_Technologies\\QuabeVia\\other");
			string filePath = Path.Combine(c9Path, "events.log");

			// The loop has no exit condition and takes no cancellation token, so polling continues
			// for as long as the process runs.
			Task.Run(async () => {
				while (true) {
					if (File.Exists(filePath)) {
						try {
							// Sharing ReadWrite and Delete lets the file be opened while another
							// writer still holds it, or while it is being deleted.
							using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
							using (var reader = new StreamReader(stream)) {
								var lines = new List<string>();
								string line;
								while ((line = reader.ReadLine()) != null) {
									lines.Add(line);
								}
								// Runs on a thread-pool thread, so the PropertyChanged
								// notification for Log is raised from that thread.
								Log = lines;
							}
						} catch (IOException) {
							// The file is read again on the next poll.
						}
					}
					// Also runs when the file is missing or the read failed, so a missing file is
					// checked again every three seconds.
					await Task.Delay(3000);
				}
			});
		}

		/// <summary>
		/// Copies the entry's ToString text to the clipboard.
		/// </summary>
		private void ExecuteMethod(LogEntry logEntry) {
			if (logEntry != null) {
				Clipboard.SetText(logEntry.ToString());
			}
		}

		public bool IsOpen {
			get { return _isOpen; }
			set { SetProperty(ref _isOpen, value); }
		}

		public ILogHistoryService LogHistory { get; }

		public ICommand CloseCommand { get; }

		public ICommand CopyToClipBoardCommand { get; set; }

		public ICommand HideCommand { get; }

		public ICommand LogOffCommand { get; }
		public ICommand LogOffMediaCommand { get; }
		public ICommand OpenVirtualButtonBoardCommand { get; }

		public ICommand OpenCloudHubCommand { get; }

		public ICommand OpenVirtualCtiRemoteControlCommand { get; }

		public ICommand OpenSocketObjectMonitorCommand { get; }

		public ICommand OpenPathViewerCommand { get; }

		public ICommand GenericCloudhubCommand { get; }

		public CloudHubSettings.RegistrationCommandCodes CommandCode {
			get => _commandCode;
			set => SetProperty(ref _commandCode, value);
		}
		public CloudHubSettings.RegistrationCommandCodesLcd CommandCodeLcd {
			get => _commandCodeLcd;
			set => SetProperty(ref _commandCodeLcd, value);
		}

		public VirtualDevice VirtualDevice {
			get => _virtualDevice;
			set => SetProperty(ref _virtualDevice, value);
		}

		public IList<CloudHubSettings.RegistrationCommandCodes> CommandCodes { get; }
		public IList<CloudHubSettings.RegistrationCommandCodesLcd> CommandCodesLcd { get; }
		public IList<VirtualDevice> VirtualDevices { get; }

		/// <summary>
		/// This setter, and each Display setter below, calls UpdateDisplayList even when the value
		/// is unchanged.
		/// </summary>
		public bool DisplayTrace {
			get => _displayTrace;
			set {
				SetProperty(ref _displayTrace, value);
				UpdateDisplayList();
			}
		}

		public bool DisplayDebug {
			get => _displayDebug;
			set {
				SetProperty(ref _displayDebug, value);
				UpdateDisplayList();
			}
		}

		public bool DisplayInfo {
			get => _displayInfo;
			set {
				SetProperty(ref _displayInfo, value);
				UpdateDisplayList();
			}
		}

		public bool DisplayWarn {
			get => _displayWarn;
			set {
				SetProperty(ref _displayWarn, value);
				UpdateDisplayList();
			}
		}

		public bool DisplayError {
			get => _displayError;
			set {
				SetProperty(ref _displayError, value);
				UpdateDisplayList();
			}
		}

		public bool DisplayFatal {
			get => _displayFatal;
			set {
				SetProperty(ref _displayFatal, value);
				UpdateDisplayList();
			}
		}

		public bool DisplayInfos {
			get => _displayInfos;
			set {
				SetProperty(ref _displayInfos, value);
				UpdateDisplayList();
			}
		}

		public bool DisplayErrors {
			get => _displayErrors;
			set {
				SetProperty(ref _displayErrors, value);
				UpdateDisplayList();
			}
		}

		/// <summary>
		/// GetDefaultView returns the same view for the same collection, so the filter affects
		/// every binding that uses LogEntries directly. Assigning Filter makes the view re-evaluate
		/// its items.
		/// </summary>
		private void UpdateDisplayList() {

			ICollectionView cvs = CollectionViewSource.GetDefaultView(LogHistory.LogEntries);
			// The lambda reads the Display properties each time it runs, so it always uses their
			// current values.
			cvs.Filter = (object item) => {

				// Any item that is not a LogEntry is hidden.
				if (!(item is LogEntry log)) {
					return false;
				}

				// For example, with DisplayErrors false, Error and Fatal entries are hidden, but
				// Warn entries still show while DisplayWarn is true.
				if (
					(log.Level == LogLevel.Trace && DisplayTrace && DisplayInfos) ||
					(log.Level == LogLevel.Debug && DisplayDebug && DisplayInfos) ||
					(log.Level == LogLevel.Info && DisplayInfo && DisplayInfos) ||
					(log.Level == LogLevel.Warn && DisplayWarn) ||
					(log.Level == LogLevel.Error && DisplayError && DisplayErrors) ||
					(log.Level == LogLevel.Fatal && DisplayFatal && DisplayErrors)
				) {
					return true;
				}

				return false;
			};
		}
	}
}
