/*
 * A create-button step with backward navigation only. Set both button labels and the page,
 * chaining the calls, then call Create, which returns a bool.
 */
namespace C9UIAutomation.PageObjects
{
    public interface ICreateButtonConfirmationPage : IPageBase, IChainablePage, IChainablePageHasPreviousButton
    {
        ICreateButtonConfirmationPage SetNearEndButtonLabel(string buttonLabel);
        ICreateButtonConfirmationPage SetFarEndButtonLabel(string buttonLabel);
        ICreateButtonConfirmationPage SetPage(string pageLabel);
        bool Create();
    }
}
