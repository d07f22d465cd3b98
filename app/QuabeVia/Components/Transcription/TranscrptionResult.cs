/*
 * Carries one endpoint result: a ready flag and the transcript text.
 */
namespace QuabeVia.Components.Transcription
{
    public class TranscrptionResult
    {
        public bool Ready { get; set; }

        public string? Text { get; set; }
    }
}
