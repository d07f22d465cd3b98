/*
 * Page object for the connections page as a whole: it exposes the close button, the tab group, the
 * search box and the data grid of connections, and opens the button-position view. Busy state is
 * read from the ItemStatus of the page's root element. The Try...TabRadioButton methods report
 * only whether a given tab's radio button is present and discard the element they find.
 */
using System;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{

    public class CommunityConnectionsPageBase : PageBase
    {

        public CommunityConnectionsPageBase(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        internal string BusyStatus => Element.ItemStatus;

        internal IButtonElement GetCloseButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("SettingsCloseBlk", ReferenceType.Relative));
        }

        internal IRadioButtonGroupElement GetConnectionTabRadioButtonGroup()
        {
            return WaitCreateElement<IRadioButtonGroupElement>(Locate.ByAutomationId("ConnectionsTabsPanel", ReferenceType.Relative));
        }

        internal ITextBoxElement GetSearchTextBox()
        {
            return WaitCreateElement<ITextBoxElement>(Locate.ByAutomationId("ConnectionSearchBox", ReferenceType.Relative));
        }

        /// <summary>
        /// The grid is returned with its legacy data-grid type, which
        /// CommunityConnectionsListPageBase needs for its scrolling calls.
        /// </summary>
        internal ILegacyDataGridElement GetCommunityConnectionsListPageElement()
        {
            return WaitCreateElement<ILegacyDataGridElement>(
                Locate.ByAutomationId("ConnectionDataGrid", ReferenceType.Relative));
        }

        internal bool TryGetCommunityConnectionsButtonPositionViewElement(out IElement result)
        {
            // Located without ReferenceType.Relative, unlike most lookups on this page.
            return TryWaitCreateElement(Locate.ByAutomationId("ConnectionsButtonPositionView"), out result);
        }

        /// <summary>
        /// Unlike the try method it calls, this throws when the view is not found, so callers
        /// receive either a page object or an exception.
        /// </summary>
        internal ICommunityConnectionsButtonPositionViewPage GetConnectionsButtonPositionView()
        {
            IElement element;
            if (TryGetCommunityConnectionsButtonPositionViewElement(out element))
            {
                return new CommunityConnectionsButtonPositionViewPage(WindowElement, element);
            }
            throw new Exception("ConnectionsButtonPositionView cannot be found");
        }

        /// <summary>
        /// Only presence is reported: element is discarded, so the result is false when the
        /// group-connections tab is not present and true otherwise.
        /// </summary>
        internal bool TryGetGroupConnectionTabRadioButton()
        {
            IRadioButtonGroupElement element;
            return TryCreateElement(Locate.ByAutomationId("ConnectionsGroupConnectionsRadioButton", ReferenceType.Relative), out element);
        }

        internal bool TryGetIntercomConnectionsTabRadioButton()
        {
            IRadioButtonGroupElement element;
            return TryCreateElement(Locate.ByAutomationId("ConnectionsIntercomConnectionsRadioButton", ReferenceType.Relative), out element);
        }

        internal bool TryGetContactsTabRadioButton()
        {
            IRadioButtonGroupElement element;
            return TryCreateElement(Locate.ByAutomationId("ConnectionsContactsRadioButton", ReferenceType.Relative), out element);
        }

        internal bool TryGetHootConnectionsTabRadioButton()
        {
            IRadioButtonGroupElement element;
            return TryCreateElement(Locate.ByAutomationId("ConnectionsHootConnectionsRadioButton", ReferenceType.Relative), out element);
        }

        internal bool TryGetTVAudioConnectionsTabRadioButton()
        {
            IRadioButtonGroupElement element;
            return TryCreateElement(Locate.ByAutomationId("ConnectionsTVAudioConnectionsRadioButton", ReferenceType.Relative), out element);
        }
    }
}
