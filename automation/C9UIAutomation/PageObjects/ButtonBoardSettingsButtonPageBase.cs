/*
 * Reads one button of the button board settings grid from its element and turns it into a
 * ButtonBoardButtonInfo snapshot. The page base maps the element's Name, ItemType and ItemStatus
 * to Name, Type and LatchOn. It finds the label and latch texts beneath the element. The struct
 * copies these values once, when it is constructed.
 */
#region Using Directives

using C9UIAutomation.Elements;

#endregion

namespace C9UIAutomation.PageObjects
{
    public class ButtonBoardSettingsButtonPageBase : PageBase
    {
        public ButtonBoardSettingsButtonPageBase(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }


        internal string Name =>  Element.Name;
        internal string Type => Element.ItemType;
        internal string LatchOn => Element.ItemStatus;

        internal ITextElement GetLabelLine1Text()
        {
            return this.WaitCreateElement<ITextElement>(Locate.ByAutomationId("LabelLine1"));
        }

        internal ITextElement GetLabelLine2Text()
        {
            return this.WaitCreateElement<ITextElement>(Locate.ByAutomationId("LabelLine2"));
        }

        internal ITextElement GetLatchButtonText()
        {
            return this.WaitCreateElement<ITextElement>(Locate.ByAutomationId("LatchButton"));
        }
    }

    public struct ButtonBoardButtonInfo
    {
        public ButtonBoardButtonInfo(ButtonBoardSettingsButtonPageBase pageBase)
        {
            // Name must be an integer string: "12" gives Number 12, while a non-numeric name makes
            // int.Parse throw FormatException.
            Number = int.Parse(pageBase.Name);
            TraderButtonLabel = pageBase.Type;
            // A button whose ItemType is null or empty counts as empty. Its two label lines are
            // then set to empty strings without searching for the label elements at all.
            IsEmpty = string.IsNullOrEmpty(TraderButtonLabel);
            LabelLine1 = IsEmpty ? string.Empty : pageBase.GetLabelLine1Text().Text;
            LabelLine2 = IsEmpty ? string.Empty : pageBase.GetLabelLine2Text().Text;
        }

        public bool IsEmpty { get; }
        public string TraderButtonLabel { get; }
        public int Number { get; }
        public string LabelLine1 { get; }
        public string LabelLine2 { get; }
    }
}
