/*
 * A create-button step with both Next and Previous. Pick a group from the listed names, chaining
 * the call, and read the current choice.
 */
using System.Collections.Generic;

namespace C9UIAutomation.PageObjects
{
    public interface ICreateButtonSelfGroupPage : IPageBase, IChainablePage, IChainablePageHasNextButton, IChainablePageHasPreviousButton
    {
        ICreateButtonSelfGroupPage SelectGroup(string groupName);
        List<string> GetGroupNames();
        string GetSelectedGroupName();
    }
}
