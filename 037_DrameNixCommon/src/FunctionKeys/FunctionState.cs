namespace DrameNix.Common.FunctionKeys {
    /// <summary>
    /// State a function key shows: off, on, preselect or push-to-talk.
    /// </summary>
    public enum FunctionState {
        Off,
        On,
        Preselect,
        Ptt
    }
}
