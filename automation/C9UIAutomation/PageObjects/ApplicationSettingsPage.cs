/*
 * A page object for the application settings screen that reads and sets the app's on/off options,
 * checks which settings controls are present, and reads the about-box text fields. The element
 * getters and TryLocate probes it calls come from ApplicationSettingsPageBase. Every toggle
 * property's setter routes through a Set method, and every Set method routes through
 * SetToggleButton. That helper clicks only when the current state differs, so writing the value
 * already shown leaves the UI alone. The Set methods return the page so calls can be chained.
 */
using System;
using DrameNix.Contracts;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class ApplicationSettingsPage : ApplicationSettingsPageBase, IApplicationSettingsPage
    {
        public ApplicationSettingsPage(IWindowElement windowElement) : base(windowElement)
        {
        }

        /// <summary>
        /// Each boolean property below reads the toggle's live Checked state on every get, with
        /// nothing cached. Assigning to it calls the matching Set method, so the
        /// click-only-on-change rule of SetToggleButton also holds for property writes.
        /// </summary>
        public bool AutoStartEnabled
        {
            get { return GetAutoStartToggleButton().Checked; }
            set { SetAutoStart(value); }
        }

        public bool AutoLoginEnabled
        {
            get { return GetAutoLoginToggleButton().Checked; }
            set { SetAutoLogin(value); }
        }

        public bool AlwaysOnTopEnabled
        {
            get { return GetAlwaysOnTopToggleButton().Checked; }
            set { SetAlwaysOnTop(value); }
        }

        public bool MultiPressEnabled
        {
            get { return GetMultiPressToggleButton().Checked; }
            set { SetMultiPress(value); }
        }

        public bool SaveDeviceHoldEnabled
        {
            get { return GetSaveDeviceHoldToggleButton().Checked; }
            set { SetSaveDeviceHold(value); }
        }

        public bool SaveFlexModeEnabled
        {
            get { return GetSaveFlexModeToggleButton().Checked; }
            set { SetSaveFlexMode(value); }
        }

        public bool DisableOnLockedScreenEnabled
        {
            get { return GetDisableOnLockedScreenToggleButton().Checked; }
            set { SetDisableOnLockedScreen(value); }
        }

        public bool RecordEverythingEnabled
        {
            get { return GetRecordEverythingToggleButton().Checked; }
            set { SetRecordEverything(value); }
        }

        public bool RemoteActiveButtonsFlashingEnabled
        {
            get { return GetRemoteActiveButtonsFlashingToggleButton().Checked; }
            set { SetRemoteActiveButtonsFlashing(value); }
        }

        public bool ShowChangeNeighborSettingPromptAtLoginEnabled
        {
            get { return GetShowChangeNeighborSettingPromptAtLoginToggleButton().Checked; }
            set { SetShowChangeNeighborSettingPromptAtLogin(value); }
        }

        /// <summary>
        /// The getter reads the control from GetTouchEnabledToggleButton and the setter goes
        /// through SetTouchMode; both use the same getter, so reading back after a write checks the
        /// control that was clicked.
        /// </summary>
        public bool TouchEnabled
        {
            get { return GetTouchEnabledToggleButton().Checked; }
            set { SetTouchMode(value); }
        }


        /// <summary>
        /// Maps each feature value to a TryLocate probe from the base class and returns whatever
        /// that probe reports. It answers whether the control can be found, not whether the setting
        /// is on. Text-only features such as BusyLight and RemoteControlStatus are probed by their
        /// text blocks rather than by a toggle.
        /// </summary>
        public bool IsFeatureAvailable(ApplicationSettingsFeature feature)
        {
            switch (feature)
            {
                case ApplicationSettingsFeature.AutoStart:
                    return TryLocateAutoStartButton();
                case ApplicationSettingsFeature.AutoLogin:
                    return TryLocateAutoLoginButton();
                case ApplicationSettingsFeature.AlwaysOnTop:
                    return TryLocateAlwaysOnTopButton();
                case ApplicationSettingsFeature.MultiPress:
                    return TryLocateMultiPressButton();
                case ApplicationSettingsFeature.SaveDeviceHold:
                    return TryLocateSaveDeviceHoldButton();
                case ApplicationSettingsFeature.SaveFlexMode:
                    return TryLocateSaveFlexModeButton();
                case ApplicationSettingsFeature.DisableOnLockedScreen:
                    return TryLocateDisableOnLockedScreenButton();
                case ApplicationSettingsFeature.RecordEverything:
                    return TryLocateRecordEverythingButton();
                case ApplicationSettingsFeature.RemoteActiveButtonsFlashing:
                    return TryLocateRemoteActiveButtonsFlashingButton();
                case ApplicationSettingsFeature.ShowChangeNeighborSettingPromptAtLogin:
                    return TryLocateShowChangeNeighborSettingPromptAtLoginButton();
                case ApplicationSettingsFeature.TouchMode:
                    return TryLocateTouchModeButton();
                case ApplicationSettingsFeature.ApplicationSize:
                    return TryLocateApplicationSizeComboBox();
                case ApplicationSettingsFeature.BusyLight:
                    return TryLocateBusyLightTextBlock();
                case ApplicationSettingsFeature.RemoteControlStatus:
                    return TryLocateRemoteControlStatusTextBlock();
                case ApplicationSettingsFeature.NewFeaturesTour:
                    return TryLocateNewFeaturesTourButton();
                case ApplicationSettingsFeature.VisitC9HelpCenter:
                    return TryLocateVisitC9HelpCenterButton();
                case ApplicationSettingsFeature.EmailC9HelpDesk:
                    return TryLocateEmailC9HelpDeskButton();
                case ApplicationSettingsFeature.PullLogFromTc:
                    return TryLocatePullLogFromTcButton();
                // Any feature value without a case here, including values added to the enum later,
                // reports false instead of throwing, so callers cannot tell an unmapped feature
                // from a missing control.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns the page itself so settings can chain, e.g.
        /// page.SetAutoStart().SetAutoLogin(false). With no argument it turns the option on.
        /// </summary>
        public IApplicationSettingsPage SetAutoStart(bool enabled = true)
        {
            SetToggleButton(GetAutoStartToggleButton(), enabled);
            return this;
        }

        public IApplicationSettingsPage SetAutoLogin(bool enabled = true)
        {
            SetToggleButton(GetAutoLoginToggleButton(), enabled);
            return this;
        }

        public IApplicationSettingsPage SetAlwaysOnTop(bool enabled = true)
        {
            SetToggleButton(GetAlwaysOnTopToggleButton(), enabled);
            return this;
        }

        public IApplicationSettingsPage SetRemoteActiveButtonsFlashing(bool enabled = true)
        {
            SetToggleButton(GetRemoteActiveButtonsFlashingToggleButton(), enabled);
            return this;
        }

        public IApplicationSettingsPage SetMultiPress(bool enabled = true)
        {
            SetToggleButton(GetMultiPressToggleButton(), enabled);
            return this;
        }

        public IApplicationSettingsPage SetSaveDeviceHold(bool enabled = true)
        {
            SetToggleButton(GetSaveDeviceHoldToggleButton(), enabled);
            return this;
        }

        public IApplicationSettingsPage SetSaveFlexMode(bool enabled = true)
        {
            SetToggleButton(GetSaveFlexModeToggleButton(), enabled);
            return this;
        }

        public IApplicationSettingsPage SetDisableOnLockedScreen(bool enabled = true)
        {
            SetToggleButton(GetDisableOnLockedScreenToggleButton(), enabled);
            return this;
        }

        public IApplicationSettingsPage SetRecordEverything(bool enabled = true)
        {
            SetToggleButton(GetRecordEverythingToggleButton(), enabled);
            return this;
        }

        /// <summary>
        /// Unlike the setters above, this one and SetTouchMode have no default argument, so callers
        /// must always say which state they want.
        /// </summary>
        public IApplicationSettingsPage SetShowChangeNeighborSettingPromptAtLogin(bool enabled)
        {
            SetToggleButton(GetShowChangeNeighborSettingPromptAtLoginToggleButton(), enabled);
            return this;
        }

        public IApplicationSettingsPage SetTouchMode(bool touchEnabled)
        {
            SetToggleButton(GetTouchEnabledToggleButton(), touchEnabled);
            return this;
        }

        /// <summary>
        /// Fire-and-forget: returns nothing, so any window the click opens has to be found by the
        /// caller.
        /// </summary>
        public void ClickVisitC9HelpCenter()
        {
            GetVisitC9HelpButton().Click();
        }

        /// <summary>
        /// The click runs before the new page object is built, so FeatureAnnouncementsPage is
        /// created against WindowElement as it stands after the click.
        /// </summary>
        public FeatureAnnouncementsPage ClickShowFeatureButton()
        {
            GetShowFeatureButton().Click();
            return new FeatureAnnouncementsPage(WindowElement);
        }

        public void ClickEmailTechSupport()
        {
            GetEmailTechSupportButton().Click();
        }

        /// <summary>
        /// These text properties read the element's Text again on each access, so a value can
        /// change between two reads if the UI updates.
        /// </summary>
        public string Version
        {
            get { return GetVersionText().Text; }
        }

        public string Build
        {
            get { return GetBuildNumberText().Text; }
        }

        public string Copyright
        {
            get { return GetCopyrightText().Text; }
        }

        public string Company
        {
            get { return GetCompanyText().Text; }
        }

        public string
            NativeAppBridge
        {
            get { return GetNativeAppBridgeText().Text; }
        }

        public string
            SipStack
        {
            get { return GetSipStackText().Text; }
        }

        public string
            ProductType
        {
            get { return GetProductTypeText().Text; }
        }

        /// <summary>
        /// The click only happens when the state differs, because Click flips the toggle. Clicking
        /// every time would turn an option that is already right into the wrong state. Example:
        /// Checked=false with enabled=true gives one click and ends true; Checked=true with
        /// enabled=true gives no click.
        /// </summary>
        private void SetToggleButton(IToggleButtonElement toggleButton, bool enabled)
        {
            if (toggleButton.Checked != enabled)
            {
                toggleButton.Click();
            }
        }
    }
}
