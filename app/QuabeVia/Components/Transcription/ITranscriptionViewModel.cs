// Stands in for ITranscriptionViewModel, which no part holds: the service under which the settings
// module registers TranscriptionViewModel, handed to TranscriptionView as its data context.
namespace QuabeVia.Components.Transcription
{
    public interface ITranscriptionViewModel
    {
    }
}
