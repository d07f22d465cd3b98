/*
 * One entry of a poll reply: whether the transcript is ready, and its text.
 */
namespace QuabeVia.Components.Transcription
{
    public class TranscrptionResult
    {
        public bool Ready { get; set; }

        public string Text { get; set; }
    }
}
