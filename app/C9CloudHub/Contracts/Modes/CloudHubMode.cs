namespace C9CloudHub.Contracts.Modes
{
    /// <summary>
    /// The console display modes. The factory holds one mode for each of the first six values;
    /// Firmware has none. The other names stand for one of these.
    /// </summary>
    public enum CloudHubMode
    {
        Activity,
        ActivityAdjustVolume,
        ActivityGoToPage,
        RecordingOnDemand,
        Silence,
        History,
        Firmware,

        ActivityMode = Activity,
        Available = Activity,
        Default = Activity,
        Normal = Activity,
        Main = Activity,
        Mode1 = Activity,
        InitialMode = Activity,
        Idle = Activity,
        Launchpad = Activity,
        Favorites = Activity,
        AdjustVolume = ActivityAdjustVolume,
        Adjust = ActivityAdjustVolume,
        MasterVolume = ActivityAdjustVolume,
        EditPage = ActivityAdjustVolume,
        Menu = ActivityAdjustVolume,
        GoTo = ActivityGoToPage,
        SplitMode = RecordingOnDemand,
        HistoryMode = History,
        Pick = Firmware
    }
}
