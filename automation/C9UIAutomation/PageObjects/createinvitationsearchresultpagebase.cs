/*
 * Page object for one search result entry, whose child elements carry automation ids built from
 * the entry's expander id. The constructor reads the expander's AutomationId once. Every later
 * lookup appends a fixed suffix to it, so the summary fields (_Name, _City), the detail fields
 * (_Detail_…) and the _Invite button all resolve within the same result. HasDetailedDisplayed lets
 * a caller test whether the detail fields are present before reading them.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class CreateInvitationSearchResultPageBase : PageBase
    {
        /// <summary>
        /// Prefix shared by all child ids of this result; it is set once in the constructor and
        /// never changed.
        /// </summary>
        private readonly string _automationId;
        
        internal CreateInvitationSearchResultPageBase(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
            // The base constructor has already stored the element before this runs. For example,
            // if the expander id were Result3, the group name would be looked up as Result3_Name
            // and the invite button as Result3_Invite.
            _automationId = GetExpander().AutomationId;
        }

        internal IExpanderElement GetExpander()
        {
            // Found by class name rather than by id, because its id is the prefix that the other
            // lookups are built from.
            return WaitCreateElement<IExpanderElement>(Locate.ByClassName("Expander"));
        }

        internal bool TryGetGroupNameText(out ITextElement groupName)
        {
            // Try form of GetGroupNameText with the same id; the out parameter holds the text
            // element when the method returns true.
            return TryCreateElement(Locate.ByAutomationId(_automationId + "_Name"), out groupName);
        }

        internal ITextElement GetGroupNameText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId(_automationId + "_Name"));
        }

        internal ITextElement GetCityText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId(_automationId + "_City"));
        }

        internal bool HasDetailedDisplayed()
        {
            // The presence of the _Detail_FirmName element alone stands for the whole detail
            // section.
            return TryCreateElement<ITextElement>(Locate.ByAutomationId(_automationId + "_Detail_FirmName"), out _);
        }

        internal ITextElement GetDetailFirmNameText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId(_automationId + "_Detail_FirmName"));
        }

        internal ITextElement GetDetailGroupNameText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId(_automationId + "_Detail_GroupName"));
        }

        internal ITextElement GetDetailDescriptionText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId(_automationId + "_Detail_Description"));
        }

        internal ITextElement GetDetailCityText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId(_automationId + "_Detail_City"));
        }

        internal ITextElement GetDetailStreetText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId(_automationId + "_Detail_Street"));
        }

        internal ITextElement GetDetailStateText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId(_automationId + "_Detail_State"));
        }

        internal ITextElement GetDetailZipText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId(_automationId + "_Detail_Zip"));
        }

        internal ITextElement GetDetailWebsiteText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId(_automationId + "_Detail_Website"));
        }

        internal IButtonElement GetInviteButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId(_automationId + "_Invite"));
        }

        internal bool TryGetCreateAnInvitationPageElement(out IElement pageElement)
        {
            // Uses a fixed id with an absolute reference, unlike the suffix-based lookups; the Get
            // form below uses the same locator through WaitCreateElement.
            return TryCreateElement(Locate.ByAutomationId("CreateAnInvitationPage", ReferenceType.Absolute), out pageElement);
        }

        internal IElement GetCreateInvitationPageElement()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("CreateAnInvitationPage", ReferenceType.Absolute));
        }
    }
}
