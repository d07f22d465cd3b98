/*
 * Application settings page where each toggle is exposed twice: as a bool property and as a Set
 * method that returns the page, so several settings can be chained. IsFeatureAvailable takes an
 * ApplicationSettingsFeature and tells whether that option is present. The page also reads product
 * and version details and opens help links.
 */
using C9UIAutomation.Elements;

using DrameNix.Common.Automation;

namespace C9UIAutomation.PageObjects
{
    public interface IApplicationSettingsPage
    {
        void Close();

        bool AutoStartEnabled { get; set;  }
        bool AutoLoginEnabled { get; set; }
        bool AlwaysOnTopEnabled { get; set; }

        bool MultiPressEnabled { get; set; }
        bool SaveDeviceHoldEnabled { get; set; }
        bool SaveFlexModeEnabled { get; set; }

        bool DisableOnLockedScreenEnabled { get; set; }
        bool RecordEverythingEnabled { get; set; }
        bool RemoteActiveButtonsFlashingEnabled { get; set; }
        bool ShowChangeNeighborSettingPromptAtLoginEnabled { get; set;  }

        bool TouchEnabled { get; set; }

        /// <summary>
        /// Features such as BusyLight and ApplicationSize have no property or setter here, so this
        /// check is the only member that deals with them.
        /// </summary>
        bool IsFeatureAvailable(ApplicationSettingsFeature feature);

        /// <summary>
        /// Set methods default to enabling, so calling SetAutoStart() with no argument turns the
        /// option on.
        /// </summary>
        IApplicationSettingsPage SetAutoStart(bool enabled = true);
        IApplicationSettingsPage SetAutoLogin(bool enabled = true);
        IApplicationSettingsPage SetAlwaysOnTop(bool enabled = true);

        IApplicationSettingsPage SetRemoteActiveButtonsFlashing(bool enabled = true);

        IApplicationSettingsPage SetMultiPress(bool enabled = true);
        IApplicationSettingsPage SetSaveDeviceHold(bool enabled = true);
        IApplicationSettingsPage SetSaveFlexMode(bool enabled = true);

        IApplicationSettingsPage SetDisableOnLockedScreen(bool enabled = true);
        IApplicationSettingsPage SetRecordEverything(bool enabled = true);
        /// <summary>
        /// Unlike the setters above, this one and SetTouchMode have no default, so the wanted state
        /// must be passed.
        /// </summary>
        IApplicationSettingsPage SetShowChangeNeighborSettingPromptAtLogin(bool enabled);

        IApplicationSettingsPage SetTouchMode(bool touchEnabled);

        void ClickVisitC9HelpCenter();
        /// <summary>
        /// Returns the FeatureAnnouncementsPage class rather than an interface.
        /// </summary>
        FeatureAnnouncementsPage ClickShowFeatureButton();
        void ClickEmailTechSupport();

        string Version { get; }
        string Build { get; }
        string Copyright { get; }
        string Company { get; }

        string NativeAppBridge { get; }
        string SipStack { get; }
        string ProductType { get; }
    }
}
