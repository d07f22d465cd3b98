/*
 * Gives a chained page forward navigation: Next<T> returns the following page as whichever
 * IChainablePage type the caller names.
 */
namespace C9UIAutomation.PageObjects
{
    public interface IChainablePageHasNextButton
    {
        T Next<T>() where T : IChainablePage;
    }
}
