namespace C9CloudHub.Contracts.Elements.Pages
{
    /// <summary>
    /// Display mode of a console page.
    /// </summary>
    public enum PageMode
    {
        ButtonPage,
        Favorites,
        PbxModeAdditional,
        AdjustVolume,
        CloudHubSilencePage,
        CloudHubRecordingOnDemandPage,
        FirmwareMode,
        HistoryPages
    }
}
