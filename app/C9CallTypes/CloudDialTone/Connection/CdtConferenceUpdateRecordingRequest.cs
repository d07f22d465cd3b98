/*
 * Conference request that carries the recording flag to apply.
 */
namespace C9CallTypes.CloudDialTone.Connection
{
    public class CdtConferenceUpdateRecordingRequest : CdtConferenceRequestBase
    {
        public bool Recording { get; set; }
    }
}
