/*
 * Radio button group whose items are RadioButton-class elements found through ElementList's
 * FindElements.
 */
namespace C9UIAutomation.Elements
{
    public class RadioButtonGroupElement : ElementList<IRadioButtonElement>, IRadioButtonGroupElement
    {
        public RadioButtonGroupElement(Locator locator, int timeOutMilliSeconds = Element.DEFAULT_TIMEOUT_MILLISECONDS) : base(locator, Locate.ByClassName("RadioButton"), timeOutMilliSeconds) { }

        /// <summary>
        /// Re-reads the items and returns the first that reports IsSelected, or null when none does
        /// or the group is empty.
        /// </summary>
        public IRadioButtonElement GetSelectedButton()
        {
            foreach (var item in GetItems())
            {
                if (item.IsSelected)
                {
                    return item;
                }
            }
            return null;
        }
    }
}
