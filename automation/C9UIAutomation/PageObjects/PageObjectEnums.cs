// Stands in for LoginStatus, SidePanelButtons, SettingsPageButtons and MultiLineMessageLine of C9UIAutomation.PageObjects,
// which the parts name but do not hold: written from their callers (LoginPage, SidePanelPage, SettingsPage, MessageDialogPage).
namespace C9UIAutomation.PageObjects
{
    public enum LoginStatus
    {
        InProgress,
        Pending,
        Succeeded,
        Failed
    }

    public enum SidePanelButtons
    {
        Page,
        Community,
        History,
        GlobalSearch,
        MasterVolume,
        DoNotDisturb,
        GlobalRelease,
        Settings
    }

    public enum SettingsPageButtons
    {
        AudioDevices,
        FunctionButtons,
        CloudDialTone,
        ButtonBoard,
        Neighbors,
        NotificationsSettings,
        LogOut
    }

    public struct MultiLineMessageLine
    {
        public string BoldText;
        public string NormalText;
    }
}
