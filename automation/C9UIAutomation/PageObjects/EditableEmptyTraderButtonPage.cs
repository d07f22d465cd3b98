using System;

using C9UIAutomation.Elements;


namespace C9UIAutomation.PageObjects
{
    /// <summary>
    /// Editable empty TB button and FLT empty TB button share the same actions
    /// </summary>
    public abstract class EditableEmptyTraderButtonPage : TraderButtonPage
    {
        /// <summary>
        /// Shared base class for the regular and the FLT empty buttons. Both expose click and
        /// context menu actions through it.
        /// </summary>
        protected EditableEmptyTraderButtonPage(IWindowElement windowElement, IElement rootElement) : base(windowElement, rootElement)
        {
        }

        #region Actions

        /// <summary>
        /// Clicks only when Element is the concrete Element type. Otherwise it does nothing
        /// silently, and it still returns this page.
        /// </summary>
        public ITraderButtonPage Click()
        {
            (Element as Element)?.Click();
            return this;
        }

        /// <summary>
        /// Select the empty TB button and open the context menu.
        /// </summary>
        public ITraderEmptyContextPanelPage OpenContextMenu()
        {
            // Clicking again while the panel is open could close or toggle it, so the click
            // happens only when the panel is shut.
            if (!IsContextPanelOpened())
            {
                Click();
            }

            // The returned page is tied to the window rather than to this button. It does not wait
            // for the panel to appear.
            return new TraderEmptyContextPanelPage(WindowElement);
        }

        /// <summary>
        /// Gets an ITraderEmptyContextPanelPage object for the context panel
        /// on the trader page after the button is selected.
        /// </summary>
        /// <returns>ITraderEmptyContextPanelPage object</returns>
        public ITraderEmptyContextPanelPage GetContextMenu()
        {
            if (!IsContextPanelOpened())
            {
                // Unlike OpenContextMenu, this method never clicks. A closed panel is reported as
                // an exception.
                throw new Exception("the context panel is not opened");
            }

            return new TraderEmptyContextPanelPage(WindowElement);
        }

        internal TraderEmptyContextPanelPage GetTraderEmptyButtonContextMenuPanelPageBase()
        {
            // Builds the panel without checking whether it is open.
            return new(WindowElement);
        }

        #endregion
    }
}
