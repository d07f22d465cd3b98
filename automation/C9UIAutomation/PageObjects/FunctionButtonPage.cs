/*
 * Wraps one function button element and exposes its label, its state and its mapped key, each read
 * from the element through conversion helpers. Press clicks the button and returns the same page
 * so calls can be chained.
 */
using DrameNix.Common.Automation;
using DrameNix.Common.FunctionKeys;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class FunctionButtonPage : FunctionButtonPageBase, IFunctionButtonPage
    {
        public FunctionButtonPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        public string Label => FunctionButtonTextString;

        /// <summary>
        /// Converts the raw state text on every read, so each access queries the live element
        /// again.
        /// </summary>
        public FunctionState Status => FunctionButtonStateString.ToFunctionState();

        /// <summary>
        /// The mapping comes from the element's ItemType. IsAssigned computes this same value and
        /// compares it with Empty.
        /// </summary>
        public MappedFunctionKey MappedFunctionKey => Element.ItemType.ToMappedFunctionKey();

        /// <summary>
        /// A button counts as assigned when its mapping is anything other than Empty.
        /// </summary>
        public bool IsAssigned()
        {
            return Element.ItemType.ToMappedFunctionKey() != MappedFunctionKey.Empty;
        }

        public IFunctionButtonPage Press()
        {
            GetFunctionButton().Click();

            return this;
        }
    }
}
