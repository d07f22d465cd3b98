/*
 * Page object for the application settings panel, which tests drive through small lookup methods.
 * The protected constructor finds the panel by automation ID with an absolute reference and stores
 * it as Element. The other lookups in this class pass no reference type. Each Get method returns a
 * typed wrapper around one control, and each TryLocate method asks TryCreateElement for the same
 * kind of control and returns only whether it was found. Many controls can be reached both ways
 * under the same automation ID string.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
   /// <summary>
   /// Only derived types can construct this page, because its constructor is protected.
   /// </summary>
   public class ApplicationSettingsPageBase : CommonSettingsPage
   {
      protected ApplicationSettingsPageBase(IWindowElement windowElement) : base(windowElement)
      {
         // Element is assigned here after the base constructor has run, so the panel is located by
         // absolute reference before any control lookup on this page.
         Element = WaitCreateElement<IElement>(Locate.ByAutomationId("ApplicationSettingsPanel", ReferenceType.Absolute));
      }

      internal ITextElement GetRecordMyCallText()
      {
         return WaitCreateElement<ITextElement>(Locate.ByAutomationId("AppRecordMyCallBlk"));
      }

      /// <summary>
      /// The toggle getters below use the same automation IDs as the TryLocate methods further
      /// down. If an ID changes, both places must be updated, or Get and TryLocate will disagree
      /// about the same control.
      /// </summary>
      internal IToggleButtonElement GetAutoStartToggleButton()
      {
         return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("AppAutoStartTgl"));
      }

      internal IToggleButtonElement GetAutoLoginToggleButton()
      {
         return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("AppAutoLoginTgl"));
      }

      internal IToggleButtonElement GetAlwaysOnTopToggleButton()
      {
         return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("AppAlwaysTopTgl"));
      }

      internal IToggleButtonElement GetRemoteActiveButtonsFlashingToggleButton()
      {
         return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("AppRemoteActiveButtonsFlashingTgl"));
      }

      internal IToggleButtonElement GetShowChangeNeighborSettingPromptAtLoginToggleButton()
      {
         // The neighbor-prompt and touch-mode toggles use IDs that start with
         // ApplicationSettingsPage rather than ending in Tgl like the others, so they must be
         // matched exactly as written.
         return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("ApplicationSettingsPageShowNeighborSettingPromptAtLogin"));
      }

      internal IToggleButtonElement GetTouchEnabledToggleButton()
      {
         return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("ApplicationSettingsPageTouchMode"));
      }

      internal IToggleButtonElement GetMultiPressToggleButton()
      {
         return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("MultipressTgl"));
      }

      internal IToggleButtonElement GetSaveDeviceHoldToggleButton()
      {
         return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("SaveDeviceHoldTgl"));
      }

      internal IToggleButtonElement GetSaveFlexModeToggleButton()
      {
         return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("SaveFlexModeTgl"));
      }

      internal IToggleButtonElement GetDisableOnLockedScreenToggleButton()
      {
         return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("DisableOnLockedScreenTgl"));
      }

      internal IToggleButtonElement GetRecordEverythingToggleButton()
      {
         return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("RecordEverythingTgl"));
      }

      /// <summary>
      /// These help, tech-support and thin-client-log buttons share IDs with
      /// TryLocateVisitC9HelpCenterButton, TryLocateEmailC9HelpDeskButton and
      /// TryLocatePullLogFromTcButton, even though the method names differ.
      /// </summary>
      internal IButtonElement GetVisitC9HelpButton()
      {
         return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("VisitC9Help"));
      }

      internal IButtonElement GetEmailTechSupportButton()
      {
         return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("EmailTechSupport"));
      }

      internal IButtonElement GetFetchThinClientButton()
      {
         return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("FetchThinClientLog"));
      }

      internal IElement GetAboutUsPanel()
      {
         // Returns the about panel as a plain IElement. The version, build and other text lookups
         // below are made by ID on this page and not through this panel.
         return WaitCreateElement<IElement>(Locate.ByAutomationId("AboutUsPanel"));
      }

      internal IButtonElement GetShowFeatureButton()
      {
         // Same control as TryLocateNewFeaturesTourButton. The two method names refer to one
         // automation ID.
         return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("ApplicationSettingShowFeatureButton"));
      }

      internal ITextElement GetVersionText()
      {
         return WaitCreateElement<ITextElement>(Locate.ByAutomationId("ApplicationSetting_Version"));
      }

      internal ITextElement GetBuildNumberText()
      {
         return WaitCreateElement<ITextElement>(Locate.ByAutomationId("ApplicationSetting_BuildNumber"));
      }

      internal ITextElement GetCopyrightText()
      {
         return WaitCreateElement<ITextElement>(Locate.ByAutomationId("ApplicationSetting_CopyRight"));
      }

      internal ITextElement GetCompanyText()
      {
         return WaitCreateElement<ITextElement>(Locate.ByAutomationId("ApplicationSetting_Company"));
      }

      internal ITextElement GetNativeAppBridgeText()
      {
         return WaitCreateElement<ITextElement>(Locate.ByAutomationId("ApplicationSetting_NativeAppBridge"));
      }

      internal ITextElement GetSipStackText()
      {
         return WaitCreateElement<ITextElement>(Locate.ByAutomationId("ApplicationSetting_SipStack"));
      }

      internal ITextElement GetCloudHubFirmwareText()
      {
         return WaitCreateElement<ITextElement>(Locate.ByAutomationId("ApplicationSetting_CloudhubFirmware"));
      }

      internal ITextElement GetProductTypeText()
      {
         return WaitCreateElement<ITextElement>(Locate.ByAutomationId("ApplicationSetting_ProductType"));
      }

      internal bool TryLocateAutoStartButton()
      {
         // The TryLocate methods report presence only and discard the out element. A caller that
         // needs the control afterwards must call the matching Get method, which looks it up
         // again.
         return TryCreateElement(Locate.ByAutomationId("AppAutoStartTgl"), out IToggleButtonElement _);
      }

      internal bool TryLocateAutoLoginButton()
      {
         return TryCreateElement(Locate.ByAutomationId("AppAutoLoginTgl"), out IToggleButtonElement _);
      }

      internal bool TryLocateAlwaysOnTopButton()
      {
         return TryCreateElement(Locate.ByAutomationId("AppAlwaysTopTgl"), out IToggleButtonElement _);
      }

      internal bool TryLocateMultiPressButton()
      {
         return TryCreateElement(Locate.ByAutomationId("MultipressTgl"), out IToggleButtonElement _);
      }

      internal bool TryLocateSaveDeviceHoldButton()
      {
         return TryCreateElement(Locate.ByAutomationId("SaveDeviceHoldTgl"), out IToggleButtonElement _);
      }

      internal bool TryLocateSaveFlexModeButton()
      {
         return TryCreateElement(Locate.ByAutomationId("SaveFlexModeTgl"), out IToggleButtonElement _);
      }

      internal bool TryLocateDisableOnLockedScreenButton()
      {
         return TryCreateElement(Locate.ByAutomationId("DisableOnLockedScreenTgl"), out IToggleButtonElement _);
      }

      internal bool TryLocateRecordEverythingButton()
      {
         return TryCreateElement(Locate.ByAutomationId("RecordEverythingTgl"), out IToggleButtonElement _);
      }

      internal bool TryLocateRemoteActiveButtonsFlashingButton()
      {
         return TryCreateElement(Locate.ByAutomationId("AppRemoteActiveButtonsFlashingTgl"), out IToggleButtonElement _);
      }

      internal bool TryLocateTouchModeButton()
      {
         return TryCreateElement(Locate.ByAutomationId("ApplicationSettingsPageTouchMode"), out IToggleButtonElement _);
      }

      internal bool TryLocateShowChangeNeighborSettingPromptAtLoginButton()
      {
         return TryCreateElement(Locate.ByAutomationId("ApplicationSettingsPageShowNeighborSettingPromptAtLogin"), out IToggleButtonElement _);
      }

      internal bool TryLocateApplicationSizeComboBox()
      {
         // The application size, busy light and remote-control status controls can only be checked
         // for presence here, with no Get method in this class. The remote-control status is found
         // under the ID WebsocketTb.
         return TryCreateElement(Locate.ByAutomationId("ApplicationSizeCb"), out IComboBoxElement _);
      }

      internal bool TryLocateBusyLightTextBlock()
      {
         return TryCreateElement(Locate.ByAutomationId("BusyLightTb"), out ITextElement _);
      }

      internal bool TryLocateRemoteControlStatusTextBlock()
      {
         return TryCreateElement(Locate.ByAutomationId("WebsocketTb"), out ITextElement _);
      }

      internal bool TryLocateNewFeaturesTourButton()
      {
         return TryCreateElement(Locate.ByAutomationId("ApplicationSettingShowFeatureButton"), out IButtonElement _);
      }

      internal bool TryLocateVisitC9HelpCenterButton()
      {
         return TryCreateElement(Locate.ByAutomationId("VisitC9Help"), out IButtonElement _);
      }

      internal bool TryLocateEmailC9HelpDeskButton()
      {
         return TryCreateElement(Locate.ByAutomationId("EmailTechSupport"), out IButtonElement _);
      }

      internal bool TryLocatePullLogFromTcButton()
      {
         return TryCreateElement(Locate.ByAutomationId("FetchThinClientLog"), out IButtonElement _);
      }
   }
}
