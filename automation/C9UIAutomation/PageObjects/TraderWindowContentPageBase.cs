/*
 * Wraps an element that has already been located as the page root and exposes its ItemType through
 * the public Type property. No lookup happens in the constructor.
 */
using System;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    /// <summary>
    /// The base page class.
    /// </summary>
    public class TraderWindowContentPageBase : PageBase
    {
        public string Type
        {
            get
            {
                return Element.ItemType;
            }
        }

        internal TraderWindowContentPageBase(IWindowElement windowElement, IElement element)
            : base(windowElement)
        {
            Element = element;
        }
    }
}
