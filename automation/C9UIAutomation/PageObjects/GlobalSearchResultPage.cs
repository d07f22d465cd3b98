/*
 * Models one row of the global search results and the actions a test can run on it.
 * GlobalSearchResultPage adds shared behaviour on top of GlobalSearchResultPageBase's element
 * finders, and each concrete subclass picks its capabilities through the marker interfaces it
 * declares. Call, Add, Click, Remove and NavigateToTraderButton test the runtime type against
 * those interfaces and do nothing when the row lacks the capability. CanAdd and GetData are
 * overridden for each row kind, and the GetData keys differ by kind: "header", "footer",
 * "onlineStatus" or "message".
 */
using C9CallTypes.Intercom.Contracts.Services.UserService;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;
using System;
using System.Collections.Generic;

namespace C9UIAutomation.PageObjects
{
    /// <summary>
    /// Abstract, so every row kind must state its own CanAdd and GetData.
    /// </summary>
    public abstract class GlobalSearchResultPage : GlobalSearchResultPageBase, IGlobalSearchResultPage
    {
        #region Implements IGlobalSearchResultPage
        /// <summary>
        /// IsHeader and IsBanner compare against the converted Type below, not against the base
        /// member.
        /// </summary>
        public bool IsHeader => Type == GlobalSearchResultType.Header;

        public bool IsBanner => Type == GlobalSearchResultType.Banner;

        public abstract bool CanAdd { get; }

        public abstract Dictionary<string, string> GetData();

        /// <summary>
        /// Reads selection from the row's list box item on each access, so it follows the current
        /// UI state.
        /// </summary>
        public bool IsSelected => GetListBoxItemElement().IsSelected;

        public string Header => GetItemHeaderText().Text;

        /// <summary>
        /// Hides the base Type by converting it with ToGlobalSearchResultType. Code that sees the
        /// object as the base type still gets the unconverted member.
        /// </summary>
        public GlobalSearchResultType Type => base.Type.ToGlobalSearchResultType();

        /// <summary>Only valid when this is a GlobalSearchResultDynamicIcmPage.</summary>
        public DynamicIntercomUserStatus DynamicIntercomUserStatus
        {
            get
            {
                // Any other row kind throws, even one that exposes a Status. Only the dynamic
                // intercom row converts Status here.
                if (this is GlobalSearchResultDynamicIcmPage)
                {
                    return Status.ToDynamicIntercomUserStatus();
                }

                throw new Exception("the search result does not have a DynamicIntercomUserStatus");
            }
        }

        /// <summary>
        /// A row with a dedicated call button has it clicked without checking the button's name.
        /// Otherwise an action button is clicked only when its name reads "call". A row with
        /// neither does nothing.
        /// </summary>
        public void Call()
        {
            // match the 'Call' button
            if (this is IGlobalSearchResultHasCallButton)
                GetCallButton().Click();

            // match the 'Call' (add) button 
            else if (this is IGlobalSearchResultHasActionButton)
            {
                var btn = GetActionButton();
                // Lower-casing makes the match case-insensitive. For example, "CALL" and "Call"
                // both become "call" and click, while "Add" does nothing.
                if (btn.Name.ToLowerInvariant() == "call")
                    btn.Click();
            }
        }

        /// <summary>
        /// The add-button branch clicks the row's add button. Action-button rows
        /// click only when the button's name is "add", ignoring case. Anything else is a no-op.
        /// </summary>
        public void Add()
        {
            // match the 'Add' button
            if (this is IGlobalSearchResultHasAddButton)
                GetAddButton().Click();

            // match the 'Add' (call) button 
            else if (this is IGlobalSearchResultHasActionButton)
            {
                var btn = GetActionButton();
                if (btn.Name.ToLowerInvariant() == "add")
                    btn.Click();
            }
        }

        /// <summary>
        /// Only rows marked IGlobalSearchResultIsClickable react; other rows ignore the call.
        /// </summary>
        public void Click()
        {
            if (this is IGlobalSearchResultIsClickable)
                GetButtonElement().Click();
        }

        public void Remove()
        {
            // The null-conditional call makes a missing remove button a no-op rather than an
            // error.
            if (this is IGlobalSearchResultHasRemoveButton)
                GetRemoveButton()?.Click();
        }

        public void NavigateToTraderButton()
        {
            if (this is IGlobalSearchResultIsClickable)
            {
                // Context-clicks the row's button. It then waits, with the arguments 2000 and 100,
                // for IsGlobalSearchOpened to turn false, and returns without checking whether it
                // did.
                GetButtonElement().ContextClick();

                // Sometimes the GlobalSearch window does not close when automation performs an inappropriate search.
                Utils.IsFalseBeforeTimeOut(IsGlobalSearchOpened, 2000, 100);
            }
        }

        #endregion


        protected GlobalSearchResultPage(IWindowElement windowElement, IElement element)
            : base(windowElement, element)
        {}
    }

    #region Results

    /// <summary>
    /// Banner rows carry only a message. They can never add, and GetData returns a single "message"
    /// entry.
    /// </summary>
    public class GlobalSearchResultBannerPage : GlobalSearchResultPage, IGlobalSearchResultBannerPage, IGlobalSearchResultHasMessage
    {
        #region Implements GlobalSearchResultPage

        public override bool CanAdd => false;

        public override Dictionary<string, string> GetData()
        {
            return new Dictionary<string, string>
            {
                {"message", GetMessageText().Text },
            };
        }

        #endregion

        #region Constructor

        public GlobalSearchResultBannerPage(IWindowElement windowElement, IElement element)
            : base(windowElement, element)
        { }

        #endregion
    }

    /// <summary>
    /// A clickable result row with a header, a footer and an online status.
    /// </summary>
    public class GlobalSearchResultButtonPage : GlobalSearchResultPage, IGlobalSearchResultButtonPage, IGlobalSearchResultHasStatus, IGlobalSearchResultIsClickable
    {
        #region Implements GlobalSearchResultPage

        public override bool CanAdd
        {
            get
            {
                // True only when an action button exists, its lower-cased name is "add" and it is
                // enabled. An enabled button named "Call" gives false.
                return
                    TryGetActionButton(out var addBtn) &&
                    addBtn.Name.ToLowerInvariant() == "add" &&
                    addBtn.Enabled;
            }
        }


        /// <summary>
        /// Read live from the footer text element on each access.
        /// </summary>
        public string Footer => GetItemFooterText().Text;

        public override Dictionary<string, string> GetData()
        {
            return new Dictionary<string, string>
            {
                {"header", GetItemHeaderText().Text },
                {"footer", GetItemFooterText().Text },
                {"onlineStatus", Status }
            };
        }

        #endregion

        #region Constructor

        public GlobalSearchResultButtonPage(IWindowElement windowElement, IElement element)
            : base(windowElement, element)
        { }

        #endregion
    }

    /// <summary>
    /// Community group rows report only their header. Adding follows the same action-button rule as
    /// the button row.
    /// </summary>
    public class GlobalSearchResultCommunityGroupPage : GlobalSearchResultPage, IGlobalSearchResultCommunityGroupPage
    {
        #region Implements GlobalSearchResultPage

        public override bool CanAdd
        {
            get
            {
                return
                    TryGetActionButton(out var addBtn) &&
                    addBtn.Name.ToLowerInvariant() == "add" &&
                    addBtn.Enabled;
            }
        }

        public override Dictionary<string, string> GetData()
        {
            return new Dictionary<string, string>
            {
                {"header", GetItemHeaderText().Text },
            };
        }

        #endregion

        #region Constructor

        public GlobalSearchResultCommunityGroupPage(IWindowElement windowElement, IElement element)
            : base(windowElement, element)
        { }

        #endregion
    }

    /// <summary>
    /// Community user rows report only their header and check the action button to decide whether
    /// they can add.
    /// </summary>
    public class GlobalSearchResultCommunityUserPage : GlobalSearchResultPage, IGlobalSearchResultCommunityUserPage
    {
        #region Implements GlobalSearchResultPage

        public override bool CanAdd
        {
            get
            {
                return TryGetActionButton(out var addBtn) &&
                        addBtn.Name.ToLowerInvariant() == "add" &&
                        addBtn.Enabled;
            }
        }

        public override Dictionary<string, string> GetData()
        {
            return new Dictionary<string, string>
            {
                {"header", GetItemHeaderText().Text },
            };
        }

        #endregion

        #region Constructor

        public GlobalSearchResultCommunityUserPage(IWindowElement windowElement, IElement element)
            : base(windowElement, element)
        { }

        #endregion
    }

    public class GlobalSearchResultContactPage : GlobalSearchResultPage, IGlobalSearchResultContactPage
    {
        public string Footer => GetItemFooterText().Text;

        #region Implements GlobalSearchResultPage

        /// <summary>
        /// Checks the dedicated add button rather than the action button. It still requires the
        /// name "add", in any case, and the enabled state.
        /// </summary>
        public override bool CanAdd
        {
            get
            {
                return
                    TryGetAddButton(out var addBtn) &&
                    addBtn.Name.ToLowerInvariant() == "add" &&
                    addBtn.Enabled;
            }
        }

        public override Dictionary<string, string> GetData()
        {
            return new Dictionary<string, string>
            {
                {"header", GetItemHeaderText().Text },
                {"footer", GetItemFooterText().Text },
            };
        }

        #endregion

        #region Constructor

        public GlobalSearchResultContactPage(IWindowElement windowElement, IElement element)
            : base(windowElement, element)
        { }

        #endregion
    }
    
    /// <summary>
    /// Dynamic intercom rows are the only kind for which DynamicIntercomUserStatus returns a value.
    /// </summary>
    public class GlobalSearchResultDynamicIcmPage : GlobalSearchResultPage, IGlobalSearchResultDynamicIcmPage
    {
        #region Implements GlobalSearchResultPage
        public override bool CanAdd
        {
            get
            {
                return
                    TryGetAddButton(out var addBtn) &&
                    addBtn.Name.ToLowerInvariant() == "add" &&
                    addBtn.Enabled;
            }
        }

        /// <summary>
        /// "onlineStatus" holds the raw Status string, whereas DynamicIntercomUserStatus gives its
        /// converted form.
        /// </summary>
        public override Dictionary<string, string> GetData()
        {
            return new Dictionary<string, string>
            {
                {"header", GetItemHeaderText().Text },
                {"onlineStatus", Status },
            };
        }

        #endregion

        #region Constructor

        public GlobalSearchResultDynamicIcmPage(IWindowElement windowElement, IElement element)
            : base(windowElement, element)
        { }

        #endregion
    }

    /// <summary>
    /// Explore-directory rows never allow adding.
    /// </summary>
    public class GlobalSearchResultExploreDirectoryPage : GlobalSearchResultPage, IGlobalSearchResultExploreDirectoryPage
    {
        #region Implements GlobalSearchResultPage

        public override bool CanAdd => false;

        public override Dictionary<string, string> GetData()
        {
            throw new NotImplementedException("Explore Directory is not implemented for Robot Framework");
        }

        #endregion

        #region Constructor

        public GlobalSearchResultExploreDirectoryPage(IWindowElement windowElement, IElement element)
            : base(windowElement, element)
        { }

        #endregion
    }

    /// <summary>
    /// Declares the action-button marker but not the call-button marker. Call and Add therefore go
    /// through the action button, while Open uses the call button directly.
    /// </summary>
    public class GlobalSearchResultExtensionPage : GlobalSearchResultPage, IGlobalSearchResultHasHeader, IGlobalSearchResultHasFooter, IGlobalSearchResultHasActionButton, IGlobalSearchResultHasOpenButton, IGlobalSearchResultHasStatus, IGlobalSearchResultIsClickable
    {
        #region Implements GlobalSearchResultPage

        public override bool CanAdd
        {
            get
            {
                return
                    TryGetActionButton(out var addBtn) &&
                    addBtn.Name.ToLowerInvariant() == "add" &&
                    addBtn.Enabled;
            }
        }

        /// <summary>
        /// True only when the call button is found, is named "open" in any case, and is enabled.
        /// </summary>
        public bool CanOpen
        {
            get
            {
                return
                    TryGetCallButton(out var openBtn) &&
                    openBtn.Name.ToLowerInvariant() == "open" &&
                    openBtn.Enabled;
            }
        }

        public void Open()
        {
            // Clicks without consulting CanOpen.
            GetCallButton().Click();
        }

        /// <summary>
        /// The footer value comes from the Footer property, which reads the same footer text
        /// element as GetItemFooterText.
        /// </summary>
        public override Dictionary<string, string> GetData()
        {
            return new Dictionary<string, string>
            {
                {"header", GetItemHeaderText().Text },
                {"footer", Footer },
                {"onlineStatus", Status }
            };
        }

        #endregion

        #region Constructor

        public GlobalSearchResultExtensionPage(IWindowElement windowElement, IElement element)
            : base(windowElement, element)
        { }

        public string Footer => GetItemFooterText().Text;

        #endregion
    }

    /// <summary>
    /// Section header rows cannot add, and GetData returns only "header". IsHeader is decided by
    /// Type, not by this class.
    /// </summary>
    public class GlobalSearchResultHeaderPage : GlobalSearchResultPage, IGlobalSearchResultHeaderPage
    {
        #region Implements GlobalSearchResultPage
        public override bool CanAdd => false;

        public override Dictionary<string, string> GetData()
        {
            return new Dictionary<string, string>
            {
                {"header", GetItemHeaderText().Text },
            };
        }

        #endregion

        #region Constructor

        public GlobalSearchResultHeaderPage(IWindowElement windowElement, IElement element)
            : base(windowElement, element)
        { }

        #endregion
    }

    /// <summary>
    /// Recent-search rows cannot add and report only "header".
    /// </summary>
    public class GlobalSearchResultRecentPage : GlobalSearchResultPage, IGlobalSearchResultRecentPage
    {
        #region Implements GlobalSearchResultPage

        public override bool CanAdd => false;

        public override Dictionary<string, string> GetData()
        {
            return new Dictionary<string, string>
            {
                {"header", GetItemHeaderText().Text },
            };
        }

        #endregion

        #region Constructor

        public GlobalSearchResultRecentPage(IWindowElement windowElement, IElement element)
            : base(windowElement, element)
        { }

        #endregion
    }
    #endregion
}
