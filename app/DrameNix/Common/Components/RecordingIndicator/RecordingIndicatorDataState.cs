// Stands in for RecordingIndicatorDataState, which no part holds: the processing state of one
// recording file that the recording indicator reports, as the exit progress view reads it.
namespace DrameNix.Common.Components.RecordingIndicator
{
    public class RecordingIndicatorDataState
    {
        public int Percentage { get; set; }

        public bool IsProcessingFinished { get; set; }
    }
}
