namespace DrameNix.Common.FunctionKeys {
    /// <summary>
    /// State a function key shows: off, on, preselect or push-to-talk.
    /// </summary>
    public enum FunctionState {
        Off,
        On,
        Preselect,
        Ptt,

        // Members below are added from the callers: the same states under the names they use
        // (Flashing is the state whose light alternates).
        Idle = Off,
        InProgress = On,
        Flashing = Preselect
    }
}
