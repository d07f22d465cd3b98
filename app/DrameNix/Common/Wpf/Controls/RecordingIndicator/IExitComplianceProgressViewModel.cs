/*
 * Describes a child window view model for exit compliance progress. It exposes the recording
 * indicator service, a log off now command, recording file finalization and an awaitable progress
 * task.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.RecordingIndicator;

namespace DrameNix.Common.Wpf.Controls.RecordingIndicator
{
    public interface IExitComplianceProgressViewModel : IChildWindowViewModel, INotifyPropertyChanged
    {
        IRecordingIndicatorService RecordingIndicatorService { get; }
        ICommand LogOffNowCommand { get; }
        void FinalizeRecordingFilesForProgressView();
        Task ComplianceProgressViewTask();
    }
}
