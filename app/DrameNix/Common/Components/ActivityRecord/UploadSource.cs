namespace DrameNix.Common.Components.ActivityRecord
{
    /// <summary>
    /// What caused an upload: the call record itself, a recording, or a forced recording upload.
    /// </summary>
    public enum UploadSource
    {
        CallRecord,
        Recording,
        ForceRecording,

        // Added from the callers: a recording file's upload.
        File = Recording
    }
}
