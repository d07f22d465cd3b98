/*
 * The source of a recording toggle, passed as a nullable value to
 * IRecordingOnDemandAware.ToggleRecording.
 */
namespace DrameNix.Common.DialPadState
{
    public enum ToggleRecordingFrom
    {
        ContextMenu,
        Callwell,
        Cloudhub,
        Button
    }
}
