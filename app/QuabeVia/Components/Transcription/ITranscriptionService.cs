/*
 * Declares a transcription service with a bindable item list, several flags, submit, search and
 * clear commands, and calls that create or prepare a local transcription request.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using MineTra.Contracts;
using System.Collections.ObjectModel;

namespace QuabeVia.Components.Transcription
{
    public interface ITranscriptionService
    {
        bool IsTranscriptionOpen { get; set; }

        ObservableCollection<TranscriptionItem> Items { get; set; }

        ICommand SubmitCommand { get; }

        bool IsTranscriptionEnabled { get; set; }

        void CreateOrUpdateLocalTranscriptionRequest(string label, string fileName, IList<string> subscribers, CallType callType);

        void PrepareTranscriptionRequest(string fileName, int size);

        bool AllowEdit { get; }

        bool Notify { get; set; }

        bool RatingNotify { get; set; }

        bool ContentNotify { get; set; }

        ICommand SearchCommand { get; }

        ICommand ClearAllCommand { get; }

        bool IsExpandAll { get; set; }

        /// <summary>
        /// Returns a TaskCompletionSource, so a caller can await its Task and can also complete it.
        /// </summary>
        TaskCompletionSource<object> OnLogOff();
    }
}
