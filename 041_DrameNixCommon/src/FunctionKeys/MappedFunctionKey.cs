namespace DrameNix.Common.FunctionKeys
{
    /// <summary>
    /// Function keys that can be valid on the preferences screen
    /// </summary>
    public enum MappedFunctionKey
    {
        // Empty button
        Empty,

        // Symphony
        DndIntercom,
        DndDialTone,
        DndIntercomDialTone,
        GlobalSearch,
        DynamicIntercom,
        RecordingOnDemand,

        // Group buttons
        GroupButton1,
        GroupButton2,
        GroupButton3,
        GroupButton4,
        GroupButton5,
        GroupButton6,
        GroupButton7,
        GroupButton8,
        FocusMode,
        SilenceMode,
        SilenceAll,
        PlaybackAudioRecording
    }
}
