// Stands in for the recording status and start action names that ShoutDownComplianceCallRecord
// writes into its activity records; the values are the ones its forced terminations write.
namespace C9CallTypes.ShoutDown.Compliance
{
    public static class RecordingStatus
    {
        public const string ToggleDevice = "toggleDevice";
        public const string RecordingFileChange = "recFileChg";
    }

    public static class StartAction
    {
        public const string ToggleDevice = "toggleDevice";
    }
}
