/*
 * Models the dynamic neighbours settings page: the neighbour list, the add and save buttons, the
 * any-neighbour and login prompt toggles, and a chipped search control built from its element. The
 * constructor locates the page root by the DynamicNeighborsPage id.
 */
namespace C9UIAutomation.PageObjects
{
    using C9UIAutomation.Elements;
    using C9UIAutomation.PageObjects.Controls;

    public class NeighborSettingsPageBase : CommonSettingsPage
    {
        internal NeighborSettingsPageBase(IWindowElement windowElement)
            : base(windowElement)
        {
            Element = WaitCreateElement<IElement>(Locate.ByAutomationId("DynamicNeighborsPage"));
        }

        /// <summary>
        /// A new control object is built on each call, after a fresh search for the control
        /// element.
        /// </summary>
        internal ChippedSearchControl<IChippedSearchSelectedSearchResultPage, IChippedSearchSearchResultsPage> GetChippedSearchControlPage()
        {
            return new ChippedSearchControl<IChippedSearchSelectedSearchResultPage, IChippedSearchSearchResultsPage>(
                WindowElement, GetChippedSearchControlElement());
        }

        /// <summary>
        /// Looks for the same automation id as the constructor, without a relative locator, and
        /// returns it typed as ITextElement; the bool says whether it was found.
        /// </summary>
        internal bool TryGetNeighborPanelElement(out ITextElement element)
        {
            return TryCreateElement(Locate.ByAutomationId("DynamicNeighborsPage"), out element);
        }

        internal IElement GetChippedSearchControlElement()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("DynamicNeighborsChippedSearch", ReferenceType.Relative));
        }

        internal IElementList<IElement> GetNeighborList()
        {
            // Entries are the ListBoxItem elements found under the NeighborsList element.
            return WaitCreateElementList<IElement>(Locate.ByAutomationId("NeighborsList"), Locate.ByClassName("ListBoxItem", ReferenceType.Relative));
        }

        internal IButtonElement GetAddNeighborsButton()
        {
            // This locator is not relative, unlike those of the other controls on the page.
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("AddNeighbors"));
        }

        internal IButtonElement GetSaveNeighborsButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("NeighborsSave", ReferenceType.Relative));
        }

        internal IToggleButtonElement GetAnyNeighborToggle()
        {
            return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("AnyNeighborToggle", ReferenceType.Relative));
        }

        internal IToggleButtonElement GetShowChangeNeighborSettingPromptAtLoginToggleButton()
        {
            return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("ApplicationSettingsPageShowNeighborSettingPromptAtLogin", ReferenceType.Relative));
        }
    }
}
