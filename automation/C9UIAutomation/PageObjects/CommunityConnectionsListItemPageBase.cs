/*
 * Base for one row of a connections list: it finds buttons inside the row by automation ID, clicks
 * the row itself, and reads the row's ID from its template area. Add presses the row's Add button
 * and then returns the button-position view, which must appear afterwards. Subclasses supply
 * Cache, which CommunityConnectionsListPageBase uses to snapshot rows while scrolling.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public abstract class CommunityConnectionsListItemPageBase<T> : CommunityListPageBase, ICommunityConnectionsListItemPage<T> where T: ICommunityConnectionsListItemCache
    {
        /// <summary>
        /// Returns a snapshot of this row; the list page compares snapshots with Equals to drop
        /// rows it has already collected.
        /// </summary>
        public abstract T Cache();

        internal CommunityConnectionsListItemPageBase(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        public void ClickAddButton()
        {
            // Presses the Add button with Invoke, whereas ClickRemoveButton uses Click.
            GetButtonElement("ConnectionsAddButton").Invoke();
        }

        public ICommunityConnectionsButtonPositionViewPage Add()
        {
            ClickAddButton();
            return GetConnectionsButtonPositionView();
        }

        public bool TryGetCommunityConnectionsButtonPositionViewElement(out IElement result)
        {
            return TryWaitCreateElement(Locate.ByAutomationId("ConnectionsButtonPositionView"), out result);
        }

        internal ICommunityConnectionsButtonPositionViewPage GetConnectionsButtonPositionView()
        {
            IElement element;
            // Throws rather than returning null when the view is not found, so Add either yields a
            // usable page or fails.
            if (TryGetCommunityConnectionsButtonPositionViewElement(out element))
            {
                return new CommunityConnectionsButtonPositionViewPage(WindowElement, element);
            }

            throw new System.Exception("ConnectionsButtonPositionView cannot be found");
        }

        public void ClickRemoveButton()
        {
            GetButtonElement("ConnectionsRemoveButton").Click();
        }

        public bool HasAddButton => HasButtonElement("ConnectionsAddButton");

        /// <summary>
        /// False when the button is missing as well as when it is disabled.
        /// </summary>
        public bool AddButtonEnabled => GetButtonElementOrDefault("ConnectionsAddButton")?.Enabled ?? false;

        public bool HasRemoveButton => HasButtonElement("ConnectionsRemoveButton");

        public bool RemoveButtonEnabled => GetButtonElementOrDefault("ConnectionsRemoveButton")?.Enabled ?? false;

        /// <summary>
        /// These three actions work only when Element is an Elements.Element; for any other
        /// IElement the cast gives null and the call does nothing.
        /// </summary>
        public void ContextClick()
        {
            (Element as Elements.Element)?.ContextClick();
        }

        public void Click()
        {
            (Element as Elements.Element)?.Click();
        }

        public void DoubleClick()
        {
            (Element as Elements.Element)?.DoubleClick();
        }

        internal string GetId()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("ConnectionsButtonTemplateArea", ReferenceType.Relative)).ItemStatus;
        }
    }
}
