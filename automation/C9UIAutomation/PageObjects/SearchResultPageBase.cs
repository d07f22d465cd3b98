namespace C9UIAutomation.PageObjects
{
    using C9UIAutomation.Elements;
    using C9UIAutomation.PageObjects.Controls;

    /// <summary>
    /// Base class for the Search Result page of a Search Result.
    /// </summary>
    public class SearchResultPageBase : PageBase
    {
        /// <summary>
        /// The page wraps an element found elsewhere rather than locating its own root, so
        /// GetButton resolves relative to that element.
        /// </summary>
        internal SearchResultPageBase(IWindowElement windowElement, IElement element) : base(windowElement)
        {
            Element = element;
        }

        internal IButtonElement GetButton()
        {
            // Locate the button element in the search result page
            return CreateElement<IButtonElement>(Locate.ByElement(Element));
        }
    }
}
