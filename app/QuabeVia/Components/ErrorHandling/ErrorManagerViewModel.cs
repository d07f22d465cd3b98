/*
 * Backs a diagnostics child window. It exposes the error manager, the assemblies loaded at
 * construction, and a log that a background loop re-reads from disk every three seconds. Opening
 * and closing go through IsOpen. Most tool commands open another tool and then run CloseCommand.
 * The copy command writes an error's full message to the clipboard.
 */
using System.Windows.Input;
using QuabeVia.Components.VirtualCtiRemoteControl;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using C9ButtonBoard.Wpf.VirtualButtonBoard;
using C9CloudHub.Wpf.VirtualCloudHub;

namespace QuabeVia.Components.ErrorHandling
{
    using System.IO;
    using System.Text;
    using DrameNix.Common.DialPadState.CloudHub;
    using Prism.Mvvm;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using C9ButtonBoard.Contracts;
    using DrameNix.Common.ErrorHandling;
    using DrameNix.Common.Wpf.Command;
    using C9Theme;
    using System;
    using System.Threading.Tasks;

    public class ErrorManagerViewModel : BindableBase, IErrorManagerViewModel
    {
        private IList<Assembly> _assemblies;

        private bool _isOpen;

        private IList<string> _log;

        private string _peerSocketId;
        private readonly IVirtualCloudHubService _virtualCloudHubService;
        private readonly IDialogService _dialogService;
        private IVirtualCtiRemoteControlService _virtualCtiRemoteControlService;

        public ErrorManagerViewModel(IEnvironmentService environmentService, IErrorManager errorManager, IVirtualButtonBoardService virtualButtonBoardService, IVirtualCloudHubService virtualCloudHubService, IVirtualCtiRemoteControlService virtualCtiRemoteControlService, IDialogService dialogService)
        {
            ErrorManager = errorManager;
            _virtualCloudHubService = virtualCloudHubService;
            _virtualCtiRemoteControlService = virtualCtiRemoteControlService;
            _dialogService = dialogService;
            // The other commands reuse CloseCommand by casting it to DelegateCommand, which holds
            // because it is only ever assigned here.
            CloseCommand = new DelegateCommand(
                () =>
                    {
                        this.IsOpen = false;
                    });

            // This is a one-time snapshot, so assemblies loaded after construction are not listed.
            this.Assemblies = AppDomain.CurrentDomain.GetAssemblies().OrderBy(a => a.FullName).ToList();
            // CanExecute is false for a null parameter, which keeps copying disabled until an
            // error is passed.
            this.CopyToClipBoardCommand = new RelayCommand<IErrorInfo>(this.ExecuteMethod, e => e != null);

            HideCommand = new DelegateCommand(
                () =>
                    {
                        this.IsOpen = false;
                        // Unlike CloseCommand, this also clears the environment's ShowDiagnose
                        // flag.
                        environmentService.ShowDiagnose = false;
                    });

            this.OpenVirtualButtonBoardCommand = new DelegateCommand(
            () =>
            {
                virtualButtonBoardService.Open();
                ((DelegateCommand)CloseCommand).Execute();
            });

            // This is set once here and has no setter, so it is always true.
            this.CloudhubEnabled = true;

            this.OpenCloudHubCommand = new DelegateCommand(
            () =>
            {
                virtualCloudHubService.TryInitializeDevice();
                if (CloseCommand is DelegateCommand closeCommand)
                    closeCommand.Execute();
            });

            // This command leaves the window open, unlike the other tool commands.
            this.OpenVirtualCtiRemoteControlCommand = new DelegateCommand(
            () =>
            {
                _virtualCtiRemoteControlService.OpenVirtualBoard();
            });

            this.OpenPathViewerCommand = new DelegateCommand(
                () =>
                    {
                        // The dialog is looked up by the name PathDisplayer, with no parameters
                        // and no callback.
                        this._dialogService.Show(nameof(PathDisplayer), null, null);
                        ((DelegateCommand) CloseCommand).Execute();
                    });

            // Polling starts as soon as the view model is created.
            ReadLogFile();
        }

        private void ReadLogFile()
        {
            var filePath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                @"Dalmemex_Technologies\QuabeVia\other", "events.log");
            // The loop has no exit condition, so it keeps polling for as long as the process runs.
            Task.Run(async () =>
            {
                while (true)
                {
                    // While the file is missing, Log keeps its last value, which is null before
                    // the first successful read.
                    if (File.Exists(filePath))
                    {
                        try
                        {
                            // ReadWrite | Delete sharing lets the file open while another process
                            // writes to it or deletes it.
                            using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                            using (var reader = new StreamReader(stream))
                            {
                                // Each poll reads the whole file into a new list. Because
                                // List<string> compares by reference, SetProperty raises a change
                                // notification on every successful read.
                                var lines = new List<string>();
                                string line;
                                while ((line = reader.ReadLine()) != null)
                                {
                                    lines.Add(line);
                                }
                                Log = lines;
                            }
                        }
                        catch (IOException)
                        {
                            // The file is read again on the next poll.
                        }
                    }

                    // The 3000 ms wait also follows a missing file or a failed read.
                    await Task.Delay(3000);
                }
            });
        }
        public IList<Assembly> Assemblies
        {
            get
            {
                return _assemblies;
            }
            set
            {
                SetProperty(ref _assemblies, value);
            }
        }

        public IList<string> Log
        {
            get { return _log; }
            set { SetProperty(ref _log, value); }
        }

        public bool IsOpen
        {
            get
            {
                return _isOpen;
            }
            set
            {
                SetProperty(ref _isOpen, value);
            }
        }

        public IErrorManager ErrorManager { get; }

        public ICommand CloseCommand { get; }

        /// <summary>
        /// Unlike the other commands, this one has a setter and can be replaced after construction.
        /// </summary>
        public ICommand CopyToClipBoardCommand { get; set; }

        public ICommand HideCommand { get; }

        public ICommand OpenVirtualButtonBoardCommand { get; }

        public bool CloudhubEnabled { get; }

        public ICommand OpenCloudHubCommand { get; }
        public ICommand OpenVirtualCtiRemoteControlCommand { get; }

        public ICommand OpenPathViewerCommand { get; }

        private void ExecuteMethod(IErrorInfo errorInfo)
        {
            // This repeats the CanExecute null check for callers that execute the command
            // directly.
            if (errorInfo != null)
            {
                StringBuilder builder = new StringBuilder();
                // The error info fills the builder, and the resulting text replaces the clipboard
                // contents.
                errorInfo.GetAllErrorMessage(builder, 1);
                System.Windows.Clipboard.SetText(builder.ToString());
            }
        }
    }
}
