namespace QuabeVia.Components.Cdt
{
    /// <summary>
    /// Sends the wanted recording state, not a toggle, so repeating a request asks for the same
    /// state again.
    /// </summary>
    public class CdtConferenceUpdateRecordingRequest : CdtConferenceRequestBase
    {
        // True to start recording, False to stop recording
        public bool Recording { get; set; }
    }
}
