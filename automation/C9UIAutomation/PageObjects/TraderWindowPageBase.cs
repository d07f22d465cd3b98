/*
 * Locators for the main trader window: title, re-login and logout, diagnose and settings buttons,
 * CloudHub and version manager update status, CDT and PBX status, window chrome, notifications,
 * message dialogs and panels. Has* properties combine TryCreateElement with Displayed, so they
 * return false both when the element is missing and when it is found but hidden. Get* methods go
 * through WaitCreateElement, and Try* methods report success through their return value. Both
 * constructors set the same 5000 ms TimeOutMilliseconds and the same minimum window size, so the
 * limits do not depend on how the window was attached.
 */
using System.Diagnostics;
using System.Drawing;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;
using C9UIAutomation.PageObjects.Controls;

namespace C9UIAutomation.PageObjects
{
    public class TraderWindowPageBase : WindowPage
    {
        /// <summary>
        /// Minimum trader window size of 483 by 826, applied in both constructors.
        /// </summary>
        private const int MinTraderWindowWidth = 483;
        private const int MinTraderWindowHeight = 826;

        /// <summary>
        /// True only if the HubUpdatePercent element is found and displayed.
        /// </summary>
        internal bool HasCloudhubUpdateStatusElement => TryCreateElement<ITextElement>(Locate.ByAutomationId("HubUpdatePercent"), out var element) && element.Displayed;

        internal bool HasVersionManagerUpdateStatusElement => TryCreateElement<ITextElement>(Locate.ByAutomationId("VersionManagerUpdatePercent"), out var element) && element.Displayed;

        internal bool HasCdtStatus => TryCreateElement<IElement>(Locate.ByAutomationId("CDTStatus"), out var element) && element.Displayed;
        /// <summary>
        /// Reads ItemStatus through GetCdtStatusButton; check HasCdtStatus first where the status
        /// element may be missing.
        /// </summary>
        internal string CdtStatus => GetCdtStatusButton().ItemStatus;
        
        internal bool HasPbxStatus => TryCreateElement<IElement>(Locate.ByAutomationId("PbxStatus"), out var element) && element.Displayed;
        /// <summary>
        /// PbxStatus reads ItemStatus from a text element, while CdtStatus reads it from a button.
        /// </summary>
        internal string PbxStatus => GetPbxStatusText().ItemStatus;
        
        internal bool HasNotificationElement => TryCreateElement<IElement>(Locate.ByAutomationId("NotificationPage"), out var  element) && element.Displayed;

        internal bool HasMessageDialogElement => TryCreateElement<IElement>(Locate.ByAutomationId("MessageDialog"), out var element) && element.Displayed;

        /// <summary>
        /// Uses the same automation id as GetNeighborSettingButton, so it reports whether that
        /// button is present and visible.
        /// </summary>
        internal bool HasNeighborSettingElement => TryCreateElement<IElement>(Locate.ByAutomationId("TraderWindowPageNeighborSettingButton"), out var element) && element.Displayed;

        /// <summary>
        /// Constructor for an already located window element.
        /// </summary>
        protected TraderWindowPageBase(IWindowElement windowElement) : base(windowElement)
        {
            TimeOutMilliseconds = 5000;
            MinimumWindowSize = new Size(MinTraderWindowWidth, MinTraderWindowHeight);
        }
        
        /// <summary>
        /// Constructor for a running process, with the given input mode.
        /// </summary>
        protected TraderWindowPageBase(Process process, InputMode inputMode) : base(process, inputMode)
        {
            TimeOutMilliseconds = 5000;
            MinimumWindowSize = new Size(MinTraderWindowWidth, MinTraderWindowHeight);
        }
        
        internal ITextElement GetTitleText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("DramenixTitle"));
        }
        
        internal IButtonElement GetReLoginButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("TraderWindowPageReLoginButton"));
        }
        
        internal IButtonElement GetReLoginRequiredButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("TraderWindowPageReLoginRequiredButton"));
        }

        internal IButtonElement GetLogoutButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("TraderWindowPageLogoutButton"));
        }
        
        internal IButtonElement GetDiagnoseButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("DiagnoseButton"));
        }

        internal IButtonElement GetNeighborSettingButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("TraderWindowPageNeighborSettingButton"));
        }

        internal IButtonElement GetApplicationSettingButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("TraderWindowPageApplicationSettingButton"));
        }

        internal IToggleButtonElement GetNeighborToggleButton()
        {
           return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("TraderWindowPageNeighborToggleButton")); 
        }
        internal ITextElement GetCloudHubUpdateStatusText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("HubUpdatePercent"));
        }

        internal ITextElement GetVersionManagerUpdateStatusText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("VersionManagerUpdatePercent"));
        }

        internal IButtonElement GetCdtStatusButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("CDTStatus"));
        }

        internal ITextElement GetPbxStatusText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("PbxStatus"));
        }

        internal IButtonElement GetMinimizeButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("PART_Min"));
        }

        internal IButtonElement GetMaximizeRestoreButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("WindowMaximizeRestore"));
        }

        internal IButtonElement GetCloseButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("PART_Close"));
        }
        
        internal IElement GetNotificationElement()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("NotificationPage"));
        }

        /// <summary>
        /// Try form of GetNotificationElement that returns success instead of going through
        /// WaitCreateElement.
        /// </summary>
        internal bool TryGetNotificationElement(out IElement element)
        {
            return TryCreateElement(Locate.ByAutomationId("NotificationPage"), out element);
        }

        /// <summary>
        /// Scopes the search to this window's Element and collects every NotificationPage under it,
        /// where GetNotificationElement returns a single one.
        /// </summary>
        internal IElementList<IElement> GetNotificationElements()
        {
            return WaitCreateElementList<IElement>(
                Locate.ByElement(Element),
                Locate.ByAutomationId("NotificationPage"));
        }

        internal IElement GetSidePanelElement()
        {
            // Returns null when the side panel is not found, so callers must check for null.
            if (!TryWaitCreateElement(Locate.ByAutomationId("SidePanelPage"), out IElement element))
            {
                return null;
            }

            return element;
        }

        internal IElement GetTraderWindowContentElement()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("TraderWindowContent"));
        }

        /// <summary>
        /// Wraps a given element, usually the one from GetTraderWindowContentElement, as a content
        /// page on this window.
        /// </summary>
        internal TraderWindowContentPageBase GetTraderWindowContentPageBase(IElement element)
        {
            return new TraderWindowContentPageBase(WindowElement, element);
        }

        internal IElement GetMessageDialogPageElement()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("MessageDialog"));
        }

        internal bool TryGetMessageDialogPageElement(out IElement element)
        {
            return TryCreateElement(Locate.ByAutomationId("MessageDialog"), out element);
        }

        internal IElement GetTraderButtonSettingsPageElement()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("TraderButtonAdvancedSettingsPage"));
        }

        internal bool TryGetTraderButtonSettingsPageElement(out IElement element)
        {
            return TryCreateElement(Locate.ByAutomationId("TraderButtonAdvancedSettingsPage"), out element);
        }
        
        internal IElement GetMessageDialogElement()
        {
            // Same automation id as GetMessageDialogPageElement, but located with
            // ReferenceType.Absolute.
            return WaitCreateElement<IElement>(Locate.ByAutomationId("MessageDialog", ReferenceType.Absolute));
        }
        
        internal IElement GetMessageDialogWindowElement()
        {
            // Located by name instead of by automation id, with ReferenceType.Absolute.
            return WaitCreateElement<IElement>(Locate.ByName("C9MessageDialog", ReferenceType.Absolute));
        }

        internal IElement GetConnectionsButtonPositionViewElement()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("ConnectionsButtonPositionView", ReferenceType.Absolute));
        }

        internal bool TryGetCdtBoxOnAddButtonDialogPageElement(out IElement element)
        {
            // Uses the waiting Try lookup with ReferenceType.Absolute and reports success through
            // the return value.
            return TryWaitCreateElement(Locate.ByAutomationId("CdtBoxOnAddButtonDialogPage", ReferenceType.Absolute), out element);
        }

        internal bool TryGetCdtDivertIcon(out IElement enabledElement)
        {
            // Returns whether the divert status icon was found; the element comes back through
            // enabledElement.
            return TryWaitCreateElement(Locate.ByAutomationId("TraderWindowPageCdtDivertStatus"), out enabledElement);
        }
    }
}
