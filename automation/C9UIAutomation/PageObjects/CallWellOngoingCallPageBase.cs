/*
 * Page objects for an ongoing dynamic group intercom call. The outer page reads the user count and
 * fetches the participant list. Each list item can then be wrapped in a participant page, which
 * exposes that participant's name, connected or ringing status and remove button. Every
 * participant page pairs the outer page's WindowElement with one item element.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    /// <summary>
    /// Page Object for OngoingCallPageBase, refer to PageBase for details.
    /// </summary>
    public class CallWellOngoingCallPageBase : PageBase, ICallWellOngoingCallPageBase
    {
        public CallWellOngoingCallPageBase(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        internal ITextElement GetUserCount()
        {
            return
                WaitCreateElement<ITextElement>(Locate.ByAutomationId("DynamicGroupIntercomOngoingCallUserCount",
                    ReferenceType.Relative));
        }

        /// <summary>
        /// The first locator names the list container and the second names each Participant entry
        /// in it. Items from this list are the elements GetParticipantPageBase takes.
        /// </summary>
        internal IElementList<IElement> GetParticipantsList()
        {
            return WaitCreateElementList<IElement>(
                Locate.ByAutomationId("DynamicGroupIntercomOngoingCallParticipantsList", ReferenceType.Relative),
                Locate.ByAutomationId("Participant", ReferenceType.Relative));
        }

        /// <summary>
        /// Creates a new participant page on each call, reusing this page's WindowElement. The
        /// concrete type is hidden behind the interface.
        /// </summary>
        internal ICallWellOngoingCallParticipantPageBase GetParticipantPageBase(IElement element)
        {
            return new CallWellOngoingCallParticipantPageBase(WindowElement, element);
        }
    }

    /// <summary>
    /// Page Object for Ongoing Call Participant Page, refer to PageBase for details.
    /// </summary>
    public class CallWellOngoingCallParticipantPageBase : PageBase, ICallWellOngoingCallParticipantPageBase
    {
        public CallWellOngoingCallParticipantPageBase(IWindowElement windowElement, IElement element)
            : base(windowElement, element)
        {
        }

        internal ITextElement GetNameText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("SearchContactName", ReferenceType.Relative));
        }

        /// <summary>
        /// Connected and ringing have separate automation ids, with one getter per state, instead
        /// of one status text that holds either value.
        /// </summary>
        internal ITextElement GetConnectedStatusText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("OngoingCallMemberStatus-Connected", ReferenceType.Relative));
        }

        internal ITextElement GetRingingStatusText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("OngoingCallMemberStatus-Ringing", ReferenceType.Relative));
        }

        internal IButtonElement GetRemoveButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("OngoingCallRemoveUserBtn", ReferenceType.Relative));
        }
    }
}
