/*
 * Reads user, firm and version from the trader window's title text, reads its update, CDT and PBX
 * status indicators, resizes it or changes its window mode, and builds page objects for sub-views
 * such as notifications, side panel, message dialogs and neighbor settings. Element lookups come
 * from TraderWindowPageBase, and this class parses their text or status and wraps them. Each title
 * property re-reads and re-splits the title on every access and passes an index range to
 * BuildStringByIndexList. Each status getter throws when its element is absent, so its Has*
 * property should be checked first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using C9CallTypes.Pbx.Contracts.Services.PbxServices;
using DrameNix.Common.Automation;
using DrameNix.Common.Events;
using C9UIAutomation.Constants;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{

    public class TraderWindowPage : TraderWindowPageBase, ITraderWindowPage
    {
        /// <summary>
        /// Splits the title on single spaces and joins the tokens after "Firm:" up to, but not
        /// including, the final token. For example, tokens "Firm:"(5), "Acme"(6), "Corp"(7), "X"(8)
        /// give the range 6 to 8 and the result "Acme Corp". Returns an empty string when "Firm:"
        /// is absent.
        /// </summary>
        public string FirmName
        {
            get
            {
                var items = GetTitleText().Text.Split(' ').ToList();
                var start = items.IndexOf("Firm:");
                return start == -1 ? "" : BuildStringByIndexList(start + 1, items.Count - 1, items);
            }
        }

        /// <summary>
        /// Joins tokens starting two after "User:", so the token right after it is skipped. It
        /// stops before the token that precedes "Firm:", or before the final token when "Firm:" is
        /// missing. With "User:" at 2 and "Firm:" at 6, indexes 4 and 5 are joined. With "Firm:" at
        /// 5 the range 4 to 4 is empty and the result is "". Returns "" when "User:" is absent.
        /// </summary>
        public string LastName
        {
            get
            {
                var items = GetTitleText().Text.Split(' ').ToList();
                var start = items.IndexOf("User:");
                var end = items.IndexOf("Firm:");
                return start == -1 ? "" : BuildStringByIndexList(start + 2, end >= 0 ? end - 1 : items.Count - 1, items);
            }
        }

        /// <summary>
        /// Returns only the single token right after "User:", because the end index start + 2 is
        /// exclusive; returns "" when "User:" is absent.
        /// </summary>
        public string FirstName
        {
            get
            {
                var items = GetTitleText().Text.Split(' ').ToList();
                var start = items.IndexOf("User:");
                return start == -1 ? "" : BuildStringByIndexList(start + 1, start + 2, items);
            }
        }

        /// <summary>
        /// Returns only the first title token, since the range 0 to 1 is exclusive at its end.
        /// </summary>
        public string Version
        {
            get
            {
                var items = GetTitleText().Text.Split(' ').ToList();
                return BuildStringByIndexList(0, 1, items);
            }
        }

        public bool HasCloudhubUpdateStatus => HasCloudhubUpdateStatusElement;

        /// <summary>
        /// Throws before reading when the status element is absent; int.Parse throws
        /// FormatException if the text is not an integer.
        /// </summary>
        public int CloudHubUpdateStatus
        {
            get
            {
                if (!HasCloudhubUpdateStatus) throw new Exception("Cloudhub update status is not available");
                return int.Parse(GetCloudHubUpdateStatusText().Text);
            }
        }

        public bool HasVersionManagerUpdateStatus => HasVersionManagerUpdateStatusElement;

        /// <summary>
        /// Same guard and parsing as CloudHubUpdateStatus, applied to the version manager status
        /// text.
        /// </summary>
        public int VersionManagerUpdateStatus
        {
            get
            {
                if (!HasVersionManagerUpdateStatus) throw new Exception("Version manager update status is not available");
                return int.Parse(GetVersionManagerUpdateStatusText().Text);
            }
        }

        public bool HasCdtStatus => base.HasCdtStatus;

        /// <summary>
        /// The value comes from the button's ItemStatus string via ToCdtStatus, not from visible
        /// text.
        /// </summary>
        public CdtStatus CdtStatus
        {
            get
            {
                if (!HasCdtStatus) throw new Exception("Cdt status is not available");
                return GetCdtStatusButton().ItemStatus.ToCdtStatus();
            }
        }

        public bool HasPbxStatus => base.HasPbxStatus;

        /// <summary>
        /// The value comes from the status element's ItemStatus via ToPbxStepResultLevel, guarded
        /// like CdtStatus.
        /// </summary>
        public PbxStepResultLevel PbxStatus
        {
            get
            {
                if (!HasPbxStatus) throw new Exception("Pbx status is not available");
                return GetPbxStatusText().ItemStatus.ToPbxStepResultLevel();
            }
        }
        
        public bool HasNotification => HasNotificationElement;

        public bool HasMessageDialog => HasMessageDialogElement;

        public bool HasNeighborSetting => HasNeighborSettingElement;

        public TraderWindowPage(IWindowElement windowElement) : base(windowElement)
        {
        }

        public TraderWindowPage(System.Diagnostics.Process process, InputMode inputMode) : base(process, inputMode)
        {
        }

        /// <summary>
        /// Locates the content element twice, once for the null check and once to build the page
        /// base, and converts that page's Type into a TraderWindowContentType.
        /// </summary>
        public TraderWindowContentType GetTraderWindowContentType()
        {
            if (GetTraderWindowContentElement() == null) throw new Exception("The Trader Window doesn't have any content");
            return GetTraderWindowContentPageBase(GetTraderWindowContentElement()).Type.ToTraderWindowContentType();
        }

        /// <summary>
        /// Joins items from startIndex up to endIndex (exclusive) with single spaces, trimming
        /// spaces from each token, and returns "" when startIndex &gt;= endIndex. The title getters
        /// above choose their ranges around this exclusive end.
        /// </summary>
        private string BuildStringByIndexList(int startIndex, int endIndex, List<string> items)
        {
            var sb = new System.Text.StringBuilder();

            for (var i = startIndex; i < endIndex; i++)
            {
                if(i > startIndex) sb.Append(" ");
                sb.Append(items[i].Trim(' '));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Sets the width to 482 plus 408 per page and keeps the current height: nPage 0 gives 482
        /// and nPage 2 gives 1298. A negative count throws before WindowSize is touched.
        /// </summary>
        public void ResizeToPageNumber(int nPage)
        {
            if(nPage < 0)
                throw new ArgumentOutOfRangeException("nPage", "number of pages cannot be negative");

            WindowSize = new Size(482 + 408 * nPage, WindowSize.Height);
        }
				public ILoginPage GetLoginPage()
        {
            return new LoginPage(WindowElement);
        }
		
		/// <summary>
		/// Loops until no notification remains. A close failure is ignored only when no notification
		/// is left afterwards; otherwise it is rethrown.
		/// </summary>
		public void CloseAllNotifications()
        {
            while(HasNotification) {
                try {
                    new NotificationPage(WindowElement).Close();
                } catch(Exception) {
                    if (HasNotification) throw;
                }
            }
        }
		
		public INotificationPage GetNotificationPage()
		{
            var notification = new NotificationPage(WindowElement);
            return notification.GetNotificationPage();
		}

        /// <summary>
        /// Creates one NotificationPage per item of the notification list element, each bound to
        /// its own item. ToList builds all the pages at call time.
        /// </summary>
        public List<INotificationPage> GetNotificationPages()
        {
            return GetNotificationElements().GetItems().Select(item =>
            {
                var notification = new NotificationPage(WindowElement,item);
                return notification.GetNotificationPage();
            }).ToList();
        }

        /// <summary>
        /// Throws instead of returning a page when the side panel element cannot be located.
        /// </summary>
        public ISidePanelPage GetSidePanelPage()
		{
            var sidePanelElement = GetSidePanelElement();
            if (sidePanelElement == null) throw new Exception("Could not locate side panel");
            return new SidePanelPage(WindowElement, sidePanelElement);
		}

        /// <summary>
        /// Returns a button pad page only when the current content type is MainView; any other
        /// content type throws.
        /// </summary>
        public ITraderButtonPadPage GetTraderButtonPadPage()
        {
            var contentPage = new TraderWindowContentPageBase(WindowElement,GetTraderWindowContentElement());
            if(contentPage.Type.ToTraderWindowContentType() == TraderWindowContentType.MainView)
                return new TraderButtonPadPage(WindowElement);
            throw new Exception("Button Pad could not be found");
        }

        public IDeviceCallWellPage GetCallWellPage(DeviceType device)
        {
            var callWell = new CallWellPage(WindowElement);
            return callWell.GetDeviceCallWellPage(device);
        }

        public IPaginationPage GetPaginationPage()
        {
            return new PaginationPage(WindowElement);
        }

        public IGlobalSearchPage GetGlobalSearchPage()
        {
            return new GlobalSearchPage(WindowElement);
        }

        public IDoNotDisturbPage GetDoNotDisturbPage()
        {
            return new DoNotDisturbPage(WindowElement);
        }

        public IMasterVolumePage GetMasterVolumePage()
        {
            return new MasterVolumePage(WindowElement);
        }

        /// <summary>
        /// Returns false without throwing when no dialog element is found, and reports a View
        /// dialog as not shown. The found element is discarded and GetMessageDialogPage locates the
        /// dialog again, so a dialog type it does not map makes this method throw.
        /// </summary>
        public bool IsMessageDialogShown()
        {
            if (!TryGetMessageDialogPageElement(out var messageDialogPageElement)) return false;
            return GetMessageDialogPage().Type != DialogType.View;
        }

        /// <summary>
        /// Reads the dialog element's ItemType, converts it with ToDialogType and builds the
        /// matching concrete page over the window element; any type without a case here throws.
        /// </summary>
        public IMessageDialogPage GetMessageDialogPage()
        {   
            switch (GetMessageDialogElement().ItemType.ToDialogType())
            {
                case DialogType.Ok:
                    return new OkMessageDialogPage(WindowElement);
                case DialogType.OkCancel:
                    return new OkCancelMessageDialogPage(WindowElement);
                case DialogType.YesNoCancel:
                    return new YesNoCancelMessageDialogPage(WindowElement);
                case DialogType.NowLater:
                    return new NowLaterMessageDialogPage(WindowElement);
                case DialogType.Exit:
                    return new ExitMessageDialogPage(WindowElement);
                case DialogType.Warning:
                    return new WarningMessageDialogPage(WindowElement);
                case DialogType.CancelClearOnThisPageClearOnAllPages:
                    return new CancelClearOnThisPageClearOnAllPagesMessageDialogPage(WindowElement);
                case DialogType.CancelClear:
                    return new CancelClearMessageDialogPage(WindowElement);
                case DialogType.CancelLeave:
                    return new CancelLeaveMessageDialogPage(WindowElement);
                case DialogType.CancelDelete:
                    return new CancelDeleteMessageDialogPage(WindowElement);
                case DialogType.CancelRemove:
                    return new CancelRemoveMessageDialogPage(WindowElement);
                case DialogType.YesNo:
                    return new YesNoMessageDialogPage(WindowElement);
                case DialogType.Shutdown:
                    return new ShutdownMessageDialogPage(WindowElement);
                case DialogType.ReloadDismiss:
                    return new ReloadDismissMessageDialogPage(WindowElement);
                case DialogType.Dismiss:
                    return new DismissMessageDialogPage(WindowElement);
                case DialogType.Cancel:
                    return new CancelMessageDialogPage(WindowElement);
                case DialogType.CustomTextSingle:
                    return new CustomTextSingleMessageDialogPage(WindowElement);
                case DialogType.DeleteCdt:
                    return new DeleteCdtMessageDialogPage(WindowElement);
                case DialogType.InputSubmit:
                    return new InputSubmitMessageDialogPage(WindowElement);
                case DialogType.View:
                    return new ViewMessageDialogPage(WindowElement);

                default:
                    throw new Exception("Could not create MessageDialogPage");
            }
        }

        /// <summary>
        /// Clicks the diagnose button before wrapping the page, whereas GetDiagnosePage only wraps
        /// the window.
        /// </summary>
        public IDiagnosePage OpenDiagnosePage()
        {
            GetDiagnoseButton().Click();
            return GetDiagnosePage();
        }

        public IDiagnosePage GetDiagnosePage()
        {
            return new DiagnosePage(WindowElement);
        }

        /// <summary>
        /// Only checks that the settings page element can be located; the element itself is
        /// discarded.
        /// </summary>
        public bool IsTraderButtonSettingsPageOpened()
        {
            return TryGetTraderButtonSettingsPageElement(out var traderButtonSettingsPageElement);
        }

        /// <summary>
        /// Returns the advanced settings page obtained through a TraderButtonSettingsPage, not that
        /// page itself.
        /// </summary>
        public ITraderButtonSettingsPage GetTraderButtonSettingsPage()
        {
            var traderButtonSettingsPage = new TraderButtonSettingsPage(WindowElement);
            return traderButtonSettingsPage.GetAdvancedSettingsPage();
        }

        /// <summary>
        /// Creation is delegated to ChainablePageFactory&lt;T&gt;, which is chosen by the type
        /// argument alone.
        /// </summary>
        public T GetChainablePage<T>() where T : IChainablePage
        {
            return ChainablePageFactory<T>.GetChainablePage(WindowElement);
        }
        
        public IChangeNeighborSettingPage GetChangeNeighborSettingPage()
        {
            return new ChangeNeighborSettingPage(WindowElement);
        }

        /// <summary>
        /// Goes through GetTraderWindowContentType, so it throws, rather than returning false, when
        /// the window has no content.
        /// </summary>
        public bool IsChangeNeighborSettingsViewVisible()
        {
            return GetTraderWindowContentType() == TraderWindowContentType.ChangeNeighborSettingView;
        }

        /// <summary>
        /// Clicks only when the toggle's Checked state differs from the requested one, so repeated
        /// calls with the same value leave the state unchanged instead of flipping it.
        /// </summary>
        public void SetNeighbors(bool enable = true)
        {
            var button = GetNeighborToggleButton();

            if (button.Checked != enable) button.Click();
        }

        public bool AreNeighborsEnabled()
        {
            return GetNeighborToggleButton().Checked;
        }

        public INeighborSettingsPage OpenNeighborSettingsPage()
        {
            GetNeighborSettingButton().Click();
            return new NeighborsSettingsPage(WindowElement);
        }

        /// <summary>
        /// Minimum and Maximum resize to the base class's size values, Windowed uses width 1700
        /// with the minimum height, and Minimized and Restore use the window commands. Any other
        /// mode falls through to MaximizeWindow.
        /// </summary>
        public void SetWindowMode(WindowMode windowMode)
        {
            switch (windowMode)
            {
                case WindowMode.Minimum:
                    MoveAndResizeWindow(MinimumWindowSize.Width, MinimumWindowSize.Height);
                    break;
                case WindowMode.Minimized:
                    MinimizeWindow();
                    break;
                case WindowMode.Restore:
                    RestoreWindow();
                    break;
                case WindowMode.Maximum:
                    MoveAndResizeWindow(MaximumWindowSizeInPixel.Width, MaximumWindowSizeInPixel.Height);
                    break;
                case WindowMode.Windowed:
                    MoveAndResizeWindow(1700, MinimumWindowSize.Height);
                    break;
                default:
                    MaximizeWindow();
                    break;
            }
        }

        public ICommunityConnectionsButtonPositionViewPage GetConnectionsButtonPositionView()
        {
            var element = GetConnectionsButtonPositionViewElement();
            return new CommunityConnectionsButtonPositionViewPage(WindowElement, element);
        }

        /// <summary>
        /// The &amp;&amp; chain short-circuits, so Displayed is read only after the lookup
        /// succeeded and returned a non-null element.
        /// </summary>
        public bool IsDivertIconVisible() 
        {
            return TryGetCdtDivertIcon(out var element) && element != null && element.Displayed;
        }

        /// <summary>
        /// Throws when the lookup reports failure or yields a null page.
        /// </summary>
        public ICdtBoxOnAddButtonDialogPage GetCdtBoxOnAddButtonDialogPage()
        {
            if (!TryGetCdtBoxOnAddButtonDialogPage(out var page) || page == null)
                throw new Exception("cannot find Cdt BoxOn add button dialog");
                
            return page;            
        }

        /// <summary>
        /// Only the element's presence is used, and the page is built from the window element; page
        /// is null whenever false is returned.
        /// </summary>
        public bool TryGetCdtBoxOnAddButtonDialogPage(out ICdtBoxOnAddButtonDialogPage page)
        {
            if (TryGetCdtBoxOnAddButtonDialogPageElement(out var element))
            {
                page = new CdtBoxOnAddButtonDialogPage(WindowElement);
                return true;
            }
            
            page = null;
            return false;
        }
    }
}
