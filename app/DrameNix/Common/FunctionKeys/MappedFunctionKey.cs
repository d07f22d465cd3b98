namespace DrameNix.Common.FunctionKeys {
    /// <summary>
    /// Values are explicit, so an existing number must never be reused or changed. Add new keys
    /// with new numbers.
    /// </summary>
    public enum MappedFunctionKey {
        /// <summary>
        /// Zero means no function is mapped.
        /// </summary>
        Empty           = 0,
        DndIntercom     = 1,
        DndDialTone     = 2,
        DndIntercomDialTone = 3,
        GlobalSearch    = 4,
        DynamicIntercom = 5,
        RecordingOnDemand = 6,
        GroupButton1 = 7,
        GroupButton2 = 8,
        GroupButton3 = 9,
        GroupButton4 = 10,
        GroupButton5 = 11,
        GroupButton6 = 12,
        GroupButton7 = 13,
        GroupButton8 = 14,
        FocusMode = 15,
        SilenceMode = 16,
        SilenceAll = 17,
        PlaybackAudioRecording = 18,

        // The default the CloudHub settings (018) give a key with no setting; no handler takes it.
        StaticBroadcast = 19,

        // Members below are added from the callers: the same keys under the names they use.
        None = Empty,
        DndGlobal = DndIntercomDialTone,
        DynamicGroupIntercom = DynamicIntercom,
        Silence = SilenceMode,
        Playback = PlaybackAudioRecording,
        // The master volume's mute is what the Silence All key toggles, so its lamp is that key's.
        MasterMute = SilenceAll,
    }
}
