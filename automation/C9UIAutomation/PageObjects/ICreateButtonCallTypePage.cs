/*
 * A create-button step with forward navigation only. Choose a CallType, chaining the call, read
 * the available types or the current one, then call Next.
 */
using DrameNix.Common.Automation;
using System.Collections.Generic;

namespace C9UIAutomation.PageObjects
{
    public interface ICreateButtonCallTypePage : IPageBase, IChainablePage, IChainablePageHasNextButton
    {
        ICreateButtonCallTypePage SelectCallType(CallType callType);
        List<CallType> GetCallTypes();
        CallType GetSelectedCallTYpe();
    }
}
