/*
 * Backs a diagnostics window that shows the shared log history, a copy of an events log file that
 * a background task rereads every three seconds, and the loaded assemblies. It also offers
 * commands that open other diagnostic tools, publish log-off events or send a chosen command code
 * pair to a virtual device. Most of these commands end by running CloseCommand, which clears
 * IsOpen. Each real change of IsOpen reloads the recording storage preference and may switch the
 * enhanced directory view to the opposite state. The Display flags drive one filter on the default
 * collection view of the log entries, and that filter is installed again each time a flag is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using C9CloudHub.Contracts;
using static C9CloudHub.Contracts.CloudHubSettings;
using C9CloudHub.Contracts.Device;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Wpf.VirtualCloudHub;
using C9ButtonBoard.Wpf.VirtualButtonBoard;
using C9Logging.Contracts;
using DrameNix.Common.Components.RecordingIndicator;
using DrameNix.Common.Components.RestCall;
using QuabeVia.Components.Community;
using QuabeVia.Components.Community.EnhancedDirectory;
using QuabeVia.Components.TraderMonitor;
using QuabeVia.Components.VirtualCtiRemoteControl;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Events;
using DrameNix.Common.Models;
using DrameNix.Common.SocketObjectMonitor;
using DrameNix.Common.Wpf.Command;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System.Reactive.Linq;
using System.Windows.Documents;

namespace QuabeVia.Components.ErrorHandling
{
	public class LogMonitorViewModel : BindableBase, ILogMonitorViewModel
	{
		private IList<Assembly> _assemblies;
		private bool _isOpen;
		private IList<string> _log;
		private string _peerSocketId;
		
		/// <summary>
		/// All display flags start true, so every level passes the filter once it is installed.
		/// </summary>
		private bool _displayTrace = true;
		private bool _displayDebug = true;
		private bool _displayInfo = true;
		private bool _displayWarn = true;
		private bool _displayError = true;
		private bool _displayFatal = true;
		private bool _displayInfos = true;
		private bool _displayErrors = true;

		private readonly IVirtualCloudHubService                _virtualCloudHubService;
		private readonly IDialogService                         _dialogService;
		private readonly IRestCallService                       _restCallService;
		private          IVirtualCtiRemoteControlService        _virtualCtiRemoteControlService;
		private readonly IRecordingIndicatorService             _recordingIndicatorService;
		private readonly IUserPreferenceCacheService            _userPreferenceCacheService;
		private          RegistrationCommandCodes               _commandCode;
		private          RegistrationCommandCodesLcd            _commandCodeLcd;
		private          VirtualDevice                          _virtualDevice;
		private readonly IContainerProvider                     _containerProvider;
		private          RecordingStorage?                      _recordingStorage;

		/// <summary>
		/// Several services are captured by the command lambdas below instead of being kept in
		/// fields.
		/// </summary>
		public LogMonitorViewModel(ILogService logService, 
		                           C9Theme.IEnvironmentService environmentService,
		                           IVirtualButtonBoardService virtualButtonBoardService,
		                           IVirtualCloudHubService virtualCloudHubService,
		                           ICloudHubService cloudHubService,
		                           IVirtualCtiRemoteControlService virtualCtiRemoteControlService,
		                           ISocketObjectMonitorService socketObjectMonitorService, 
		                           IRecordingIndicatorService recordingIndicatorService,
		                           IUserPreferenceCacheService userPreferenceCacheService,
		                           IDialogService dialogService,
		                           IEventAggregator eventAggregator, 
		                           IRestCallService restCallService,
		                           IContainerProvider containerProvider,
		                           ITraderMonitorView traderMonitorView)
		{
			CloudHubService                 = cloudHubService;
			_virtualCloudHubService         = virtualCloudHubService;
			_virtualCtiRemoteControlService = virtualCtiRemoteControlService;
			_recordingIndicatorService      = recordingIndicatorService;
			_userPreferenceCacheService     = userPreferenceCacheService;
			_dialogService                  = dialogService;
			_restCallService                = restCallService;
			_containerProvider              = containerProvider;
			RecordingIndicatorService       = recordingIndicatorService;
			LogHistory                      = logService.LogHistory;
			CloseCommand = new DelegateCommand(() =>
			{
				IsOpen = false;
			});
			// The can-execute check disables copying when no entry is given, and ExecuteMethod
			// repeats the null check for direct calls.
			CopyToClipBoardCommand = new RelayCommand<LogEntry>(ExecuteMethod, e => e != null);
			// Unlike CloseCommand, this also turns off the environment's diagnose flag.
			HideCommand = new DelegateCommand(async () =>
			{
				IsOpen                  = false;
				environmentService.ShowDiagnose = false;
			});
			OpenVirtualButtonBoardCommand = new DelegateCommand(() =>
			{
				virtualButtonBoardService.Open();
				CloseCommand.Execute(null);
			});
			OpenCloudHubCommand = new DelegateCommand(() =>
			{
				_virtualCloudHubService.TryInitializeDevice();
				CloseCommand.Execute(null);
			});
			OpenSocketObjectMonitorCommand = new DelegateCommand(() =>
			{
				socketObjectMonitorService.TryOpen();
				CloseCommand.Execute(null);
			});
			// Unlike the other tool-opening commands, this one leaves the monitor open.
			OpenVirtualCtiRemoteControlCommand = new DelegateCommand(() =>
			{
				_virtualCtiRemoteControlService.OpenVirtualBoard();
			});
			OpenPathViewerCommand = new DelegateCommand(() =>
			{
				// Shows the dialog registered under this name without modality, parameters or a
				// result callback.
				_dialogService.Show("PathDisplayer", null, null);
				CloseCommand.Execute(null);
			});
			OpenTraderMonitorCommand = new DelegateCommand(() =>
			{
				// Handles three cases: an active window is only focused, a hidden one is made
				// visible and then focused, and any other state falls through to Show. If the view
				// is not a MetroWindow nothing opens, but the monitor still closes.
				if (traderMonitorView is MahApps.Metro.Controls.MetroWindow window)
				{
					if (window.IsActive)
					{
						window.Focus();
					}
					else if (window.Visibility == Visibility.Hidden)
					{
						window.Visibility = Visibility.Visible;
						window.Focus();
					}
					else
					{
						window.Show();
					}
				}
				CloseCommand.Execute(null);
			});
			LogOffCommand = new DelegateCommand(() =>
			{
				eventAggregator.GetEvent<ReLogin>().Publish("Invoked from diagnose");
				CloseCommand.Execute(null);
			});
			LogOffMediaCommand = new DelegateCommand(() =>
			{
				eventAggregator.GetEvent<GatewayDisconnectEvent>().Publish();
				CloseCommand.Execute(null);
			});
			ClearCommand = new DelegateCommand(() => { LogHistory.ClearLogEntries(); });
			GenericCloudhubCommand = new DelegateCommand(() =>
														 {
															 // Sends the selected command code pair to the first
															 // device whose Device equals the selected
															 // VirtualDevice. All three selections come from the
															 // enum lists filled at the end of this constructor.
															 cloudHubService.CloudHubDeviceController
																	.SendArbitraryCommand(cloudHubService.CloudHubDeviceController.Devices.FirstOrDefault(d => d.Device == VirtualDevice),
																		CommandCode, CommandCodeLcd);
														 });
			// Sorting by full name makes the displayed list alphabetical instead of following load
			// order.
			Assemblies    = AppDomain.CurrentDomain.GetAssemblies().OrderBy(a => a.FullName).ToList();
			CloudhubEnabled = true;
			// Starts an endless polling task. No cancellation is passed to it, so it runs for the
			// life of the process.
			ReadLogFile();

			// Each list holds every value of its enum in the order Enum.GetValues gives, which is
			// ascending by underlying number.
			CommandCodes = new List<RegistrationCommandCodes>();
			foreach (var c in Enum.GetValues(typeof(RegistrationCommandCodes)))
			{
				CommandCodes.Add((RegistrationCommandCodes)c);
			}
			CommandCodesLcd = new List<RegistrationCommandCodesLcd>();
			foreach (var c in Enum.GetValues(typeof(RegistrationCommandCodesLcd)))
			{
				CommandCodesLcd.Add((RegistrationCommandCodesLcd)c);
			}
			VirtualDevices = new List<VirtualDevice>();
			foreach (var c in Enum.GetValues(typeof(VirtualDevice)))
			{
				VirtualDevices.Add((VirtualDevice)c);
			}
		}

		private void ReadLogFile()
		{
			// The file lives under the current user's local application data folder. If the file
			// is missing, the poll waits and checks again.
			var filePath =
				Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"VelsaNex\QuabeVia\other", "events.log");
			Task.Run(async () =>
					 {
						 while (true)
						 {
							 if (File.Exists(filePath))
							 {
								 try
								 {
									 // ReadWrite and Delete sharing let another process keep the
									 // file open for writing, or delete or rename it, while this
									 // read runs. Without them, the open would fail while a writer
									 // holds the file.
									 using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
									 using (var reader = new StreamReader(stream))
									 {
										 var lines = new List<string>();
										 string line;
										 while ((line = reader.ReadLine()) != null)
										 {
											 lines.Add(line);
										 }
										 // The whole file is read again and a new list is
										 // assigned, so Log is replaced rather than appended to.
										 // Because the reference changes every time, a change
										 // notification is raised from this background thread on
										 // every successful read.
										 Log = lines;
									 }
								 }
								 catch (IOException)
								 {
									 // The file is read again on the next poll.
								 }
							 }
							 // With a 3000 ms interval, a line written to the file shows up here
							 // within about three seconds.
							 await Task.Delay(3000);
						 }
					 });
		}

		public ICloudHubService CloudHubService { get; }

		public IList<Assembly> Assemblies
		{
			get => _assemblies;
			set => SetProperty(ref _assemblies, value);
		}

		public IList<string> Log
		{
			get => _log;
			set => SetProperty(ref _log, value);
		}

		public bool CloudhubEnabled { get; }


		public bool IsOpen
		{
			get => _isOpen;
			set
			{
				// The side effects below run only when the value really changes; setting the same
				// value does nothing.
				if (!SetProperty(ref _isOpen, value)) return;
				// The recording storage is refreshed from preferences on every open and on every
				// close.
				RecordingStorage = _userPreferenceCacheService.CallAnalytics.GetRecordingStorage(); 

				// If the community's selected child is of another type, the as-cast yields null
				// and the check below returns early.
				var model = _containerProvider.Resolve<ICommunityViewModel>()?.SelectedViewModel as EnhancedDirectoryViewModel;
				// The directory is changed only when its state matches this monitor's, and then it
				// is put into the opposite state. For example, opening the monitor while the
				// directory is open closes and deselects the directory. Closing the monitor while
				// the directory is closed reopens and selects it.
				if (model?.IsOpen != _isOpen) return;
				model.Selected = !_isOpen;
				model.IsOpen   = !_isOpen;
			}
		}

		public ILogHistoryService LogHistory { get; }

		public ICommand CloseCommand { get; }

		public ICommand CopyToClipBoardCommand { get; set; }

		private void ExecuteMethod(LogEntry logEntry)
		{
			if (logEntry != null)
			{
				Clipboard.SetText(logEntry.ToString());
			}
		}

		public ICommand HideCommand { get; }

		public ICommand LogOffCommand { get; }

		public ICommand LogOffMediaCommand { get; }

		public ICommand OpenVirtualButtonBoardCommand { get; }

		public ICommand OpenCloudHubCommand { get; }

		public ICommand OpenVirtualCtiRemoteControlCommand { get; }
		public ICommand OpenSocketObjectMonitorCommand { get; }
		public ICommand OpenTraderMonitorCommand { get; }

		public ICommand OpenPathViewerCommand { get; }
		public ICommand GenericCloudhubCommand { get; }

		public RegistrationCommandCodes CommandCode
		{
			get => _commandCode;
			set => SetProperty(ref _commandCode, value);
		}

		public RegistrationCommandCodesLcd CommandCodeLcd
		{
			get => _commandCodeLcd;
			set => SetProperty(ref _commandCodeLcd, value);
		}
		public VirtualDevice VirtualDevice
		{
			get => _virtualDevice;
			set => SetProperty(ref _virtualDevice, value);
		}

		public IList<RegistrationCommandCodes> CommandCodes { get; }

		public IList<RegistrationCommandCodesLcd> CommandCodesLcd { get; }

		public IList<VirtualDevice> VirtualDevices { get; }
		/// <summary>
		/// Each display setter stores its flag and then installs the filter again, even if the
		/// value did not change. Assigning Filter makes the view apply it again at once.
		/// </summary>
		public bool DisplayTrace
		{
			get => _displayTrace;
			set
			{
				SetProperty(ref _displayTrace, value);
				UpdateDisplayList();
			}
		}

		public bool DisplayDebug
		{
			get => _displayDebug;
			set
			{
				SetProperty(ref _displayDebug, value);
				UpdateDisplayList();
			}
		}

		public bool DisplayInfo
		{
			get => _displayInfo;
			set
			{
				SetProperty(ref _displayInfo, value);
				UpdateDisplayList();
			}
		}

		public bool DisplayWarn
		{
			get => _displayWarn;
			set
			{
				SetProperty(ref _displayWarn, value);
				UpdateDisplayList();
			}
		}

		public bool DisplayError
		{
			get => _displayError;
			set
			{
				SetProperty(ref _displayError, value);
				UpdateDisplayList();
			}
		}

		public bool DisplayFatal
		{
			get => _displayFatal;
			set
			{
				SetProperty(ref _displayFatal, value);
				UpdateDisplayList();
			}
		}

		public bool DisplayInfos
		{
			get => _displayInfos;
			set
			{
				SetProperty(ref _displayInfos, value);
				UpdateDisplayList();
			}
		}

		public bool DisplayErrors
		{
			get => _displayErrors;
			set
			{
				SetProperty(ref _displayErrors, value);
				UpdateDisplayList();
			}
		}

		public ICommand ClearCommand { get; }


		/// <summary>
		/// Until one of the flags is set, no filter is installed and the default view of LogEntries
		/// shows every entry. Every binding that uses this default view sees the same filter.
		/// </summary>
		private void UpdateDisplayList()
		{
			var view = CollectionViewSource.GetDefaultView(LogHistory.LogEntries);
			view.Filter = item =>
			{
				// Items that are not LogEntry objects are hidden.
				if (!(item is LogEntry logEntry))
				{
					return false;
				}

				// Trace, Debug and Info entries need their own flag and DisplayInfos. Error and
				// Fatal entries need their own flag and DisplayErrors. For example, with
				// DisplayError true but DisplayErrors false, Error entries are hidden.
				if (logEntry.Level == LogLevel.Trace && DisplayTrace && (DisplayInfos)) return true;
				if (logEntry.Level == LogLevel.Debug && DisplayDebug && DisplayInfos) return true;
				if (logEntry.Level == LogLevel.Info  && DisplayInfo  && DisplayInfos) return true;
				// Warning entries depend only on DisplayWarn; neither group flag affects them.
				if (logEntry.Level == LogLevel.Warning  && DisplayWarn) return true;
				if (logEntry.Level == LogLevel.Error  && DisplayError && DisplayErrors) return true;
				if (logEntry.Level == LogLevel.Fatal  && DisplayFatal && DisplayErrors) return true;
				// Any other level is hidden.
				return false;
			};
		}

		public IRecordingIndicatorService RecordingIndicatorService { get; }
		/// <summary>
		/// Nullable; it holds whatever the preference cache returned at the last change of IsOpen.
		/// </summary>
		public RecordingStorage? RecordingStorage { get => _recordingStorage;
			set => SetProperty(ref _recordingStorage, value);
		}
	}
}
