/*
 * Shows a child window at logoff that tracks pending recording uploads and lets callers wait until
 * it is done. Opening through IsOpen snapshots in-progress recordings, starts a 60-second timeout
 * and subscribes to service updates; FinalizeRecordingFilesForProgressView then holds back
 * ComplianceProgressViewTask. The window closes and releases waiters when every snapshot recording
 * finishes after finalizing, on timeout, or through LogOffNowCommand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using C9Logging.Contracts;
using DrameNix.Common.Automation;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Components.RecordingIndicator;
using DrameNix.Common.Concurrency;
using MahApps.Metro.SimpleChildWindow;
using Prism.Commands;
using Prism.Mvvm;

namespace DrameNix.Common.Wpf.Controls.RecordingIndicator
{
    public partial class ExitComplianceProgressView : ChildWindow
    {
        public ExitComplianceProgressView()
        {
            InitializeComponent();
        }

        public ExitComplianceProgressView(IExitComplianceProgressViewModel viewModel) : this()
        {
            DataContext = viewModel;
        }
    }

    public class ExitComplianceProgressViewModel : BindableBase, IExitComplianceProgressViewModel
    {
        private readonly ILogService _logService;
        private readonly ITaskFactory _taskFactory;

        private bool _isOpen;
        private bool _canCancel;
        private Dictionary<string, RecordingIndicatorDataState> _snapshotData;
        private int _overallProgressPercent;
        private bool _finalized;

        /// <summary>
        /// Starts set, so ComplianceProgressViewTask completes at once until finalizing resets it;
        /// SignalComplianceProgressViewFinished sets it again.
        /// </summary>
        private readonly ManualResetEventSlim _manualResetEventSlim = new ManualResetEventSlim(true);

        /// <summary>
        /// Cancels the pending 60-second timeout; replaced on each open.
        /// </summary>
        private CancellationTokenSource _cts;

        public ExitComplianceProgressViewModel(ILogService logService,
            ITaskFactory taskFactory,
            IRecordingIndicatorService recordingIndicatorService)
        {
            RecordingIndicatorService = recordingIndicatorService;
            _logService = logService;
            _taskFactory = taskFactory;

            _snapshotData = new Dictionary<string, RecordingIndicatorDataState>();

            // Cancels the timeout first so it cannot fire later, logs the upload counts, closes
            // and releases waiters; CanCancel turns false once all uploads are finished.
            LogOffNowCommand = new DelegateCommand(() =>
                {
                    _cts?.Cancel();
                    new LogEventBuilder(_logService).Message("User cancelled logoff modal")
                                                    .Property("TotalRecordings", RecordingIndicatorService.PendingUploadCount.ToString())
                                                    .Property("ProcessingRecordings", RecordingIndicatorService.ProcessingUploadCount.ToString())
                                                    .Info();
                    IsOpen = false;
                    SignalComplianceProgressViewFinished();
                },
                () => CanCancel);
        }

        public IRecordingIndicatorService RecordingIndicatorService { get; }

        public System.Windows.Input.ICommand LogOffNowCommand { get; }

        /// <summary>
        /// Initializes before subscribing, so the first event finds a snapshot; SetProperty skips
        /// both branches when the value is unchanged.
        /// </summary>
        public bool IsOpen
        {
            get => _isOpen;
            set
            {
                if (SetProperty(ref _isOpen, value))
                {
                    if (_isOpen)
                    {
                        InitializeRecordingFilesForProgressView();

                        RecordingIndicatorService.RecordingIndicatorChanged += RecordingIndicatorServiceOnRecordingIndicatorChanged;
                    }
                    else
                    {
                        RecordingIndicatorService.RecordingIndicatorChanged -= RecordingIndicatorServiceOnRecordingIndicatorChanged;
                    }
                }
            }
        }

        public bool CanCancel
        {
            get => _canCancel;
            private set => SetProperty(ref _canCancel, value);
        }

        /// <summary>
        /// Updates only recordings already in the snapshot; ones that start after opening are
        /// ignored here.
        /// </summary>
        private void RecordingIndicatorServiceOnRecordingIndicatorChanged(Dictionary<string, RecordingIndicatorDataState> recordingData)
        {
            foreach (var data in recordingData.Where(data => _snapshotData.ContainsKey(data.Key)))
            {
                _snapshotData[data.Key] = data.Value;
            }

            RecordingIndicatorChanged(_snapshotData);
        }

        /// <summary>
        /// Completion needs every recording finished and Finalized. It shows 100, cancels the
        /// timeout, disables cancel and closes one second later on the current context's scheduler.
        /// Otherwise the average is truncated: 40 and 75 give 57.5, shown as 57.
        /// </summary>
        private void RecordingIndicatorChanged(Dictionary<string, RecordingIndicatorDataState> recordingData)
        {
            if (recordingData.All(d => d.Value.IsProcessingFinished) && Finalized)
            {
                OverallProgressPercent = 100;
                _cts?.Cancel();
                CanCancel = false;

                // Give it a second to show what's happening before closing the window
                _taskFactory
                    .DelayAndContinue(TimeSpan.FromSeconds(1), CancellationToken.None, _ =>
                    {
                        IsOpen = false;
                        SignalComplianceProgressViewFinished();
                    }, TaskContinuationOptions.None, _taskFactory.GetTaskSchedulerFromCurrentSynchronizationContext());
            }
            else
            {
                OverallProgressPercent = (int)((double)_snapshotData.Sum(d => d.Value.Percentage) / _snapshotData.Count);
                CanCancel = true;
            }
        }

        /// <summary>
        /// Summarizes progress across the recording files
        /// </summary>
        public int OverallProgressPercent
        {
            get => _overallProgressPercent;
            private set => SetProperty(ref _overallProgressPercent, value);
        }


        public bool Finalized
        {
            get => _finalized;
            private set => SetProperty(ref _finalized, value);
        }


        /// <summary>
        /// Replaces the timeout source, so a reopened window is not closed by the earlier timer.
        /// OverallProgressPercent is raised again after one second, since SetProperty raises
        /// nothing for an unchanged value.
        /// </summary>
        public void InitializeRecordingFilesForProgressView()
        {
            Finalized = false;

            _cts?.Cancel();
            _cts?.Dispose();
            _cts = new CancellationTokenSource();
            _taskFactory
                .DelayAndContinue(TimeSpan.FromSeconds(60), _cts.Token, _ =>
                {
                    IsOpen = false;
                    new LogEventBuilder(_logService).Message("Logoff modal timed out")
                                                    .Property("TotalRecordings", RecordingIndicatorService.PendingUploadCount.ToString())
                                                    .Property("ProcessingRecordings", RecordingIndicatorService.ProcessingUploadCount.ToString())
                                                    .Info();
                    SignalComplianceProgressViewFinished();
                }, TaskContinuationOptions.None, _taskFactory.GetTaskSchedulerFromCurrentSynchronizationContext());

            CanCancel = true;

            _snapshotData = RecordingIndicatorService.GetRecordingFilesInProgress();

            RecordingIndicatorChanged(_snapshotData);

            _taskFactory
                .DelayAndContinue(TimeSpan.FromSeconds(1), CancellationToken.None, _ =>
                {
                    RaisePropertyChanged(nameof(OverallProgressPercent));
                }, TaskContinuationOptions.None, _taskFactory.GetTaskSchedulerFromCurrentSynchronizationContext());
        }

        /// <summary>
        /// An empty snapshot returns without resetting the event, so waiters never block. Otherwise
        /// it adds recordings that appeared since opening and rechecks at once, which can start the
        /// close.
        /// </summary>
        public void FinalizeRecordingFilesForProgressView()
        {
            if (!_snapshotData.Any())
            {
                return;
            }

            _manualResetEventSlim.Reset();

            Finalized = true;

            var finalSnapshot = RecordingIndicatorService.GetRecordingFilesInProgress();
            foreach (var recording in finalSnapshot)
            {
                // It should be impossible to add another file, but this seems like a temporally consistent solution
                if (!_snapshotData.ContainsKey(recording.Key))
                {
                    _snapshotData.Add(recording.Key, recording.Value);
                }
            }

            RecordingIndicatorChanged(_snapshotData);
        }

        /// <summary>
        /// An exception is logged and yields a completed task.
        /// </summary>
        public Task ComplianceProgressViewTask()
        {
            try
            {
                if (_manualResetEventSlim.IsSet)
                {
                    return Task.CompletedTask;
                }

                return _taskFactory.StartNew(_manualResetEventSlim.Wait);
            }
            catch (Exception ex)
            {
                _logService.Warn(ex, "Exiting event wait block due to exception");
                _manualResetEventSlim.Reset();
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// Clearing the snapshot makes a later finalize return early unless the view is reopened.
        /// </summary>
        public void SignalComplianceProgressViewFinished()
        {
            _manualResetEventSlim.Set();
            _snapshotData.Clear();
        }
    }
}
