/*
 * Settings-page features that can be passed to IApplicationSettingsPage.IsFeatureAvailable. Their
 * values run in declaration order from AutoStart = 0 to PullLogFromTc = 17, so inserting a member
 * renumbers every member after it.
 */
namespace C9UIAutomation.PageObjects
{
    public enum ApplicationSettingsFeature
    {
        AutoStart,
        AutoLogin,
        AlwaysOnTop,
        MultiPress,
        SaveDeviceHold,
        SaveFlexMode,
        DisableOnLockedScreen,
        RecordEverything,
        RemoteActiveButtonsFlashing,
        ShowChangeNeighborSettingPromptAtLogin,
        TouchMode,
        ApplicationSize,
        BusyLight,
        RemoteControlStatus,
        NewFeaturesTour,
        VisitC9HelpCenter,
        EmailC9HelpDesk,
        PullLogFromTc
    }
}
