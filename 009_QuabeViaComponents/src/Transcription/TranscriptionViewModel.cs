/*
 * Exposes the transcription service to the view and supplies a command that closes the flyout by
 * setting the service's open flag to false.
 */
namespace QuabeVia.Components.Transcription;

using Prism.Commands;
using Prism.Mvvm;

using System.Windows.Input;

public class TranscriptionViewModel : BindableBase, ITranscriptionViewModel
{
    public TranscriptionViewModel(ITranscriptionService transcriptionService)
    {
        this.TranscriptionService = transcriptionService;
        this.CloseFlyoutCommand = new DelegateCommand(() => { this.TranscriptionService.IsTranscriptionOpen = false; });
    }

    public ITranscriptionService TranscriptionService { get; }

    public ICommand CloseFlyoutCommand { get; }
}
