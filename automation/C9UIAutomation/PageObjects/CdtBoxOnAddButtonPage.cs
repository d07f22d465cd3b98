/*
 * Wraps one item of the dialog's page list as a page object. Its label is read from a child text
 * element, and selection is read and changed on the list item itself.
 */
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class CdtBoxOnAddButtonPage : CdtBoxOnAddButtonPageBase, ICdtBoxOnAddButtonPage, IPageBase
    {
        /// <summary>
        /// Kept so Select and IsSelected act directly on the list item passed to the constructor.
        /// </summary>
        private readonly IListBoxItemElement _element;

        public CdtBoxOnAddButtonPage(IWindowElement windowElement, IListBoxItemElement element)
            : base(windowElement, element)
        {
            _element = element;
        }

        public string GetPageLabel()
        {
            return GetPageLabelText().Name;
        }

        public void Select()
        {
            _element.Select();
        }

        public bool IsSelected()
        {
            return _element.IsSelected;
        }
    }
}
