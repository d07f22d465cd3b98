/*
 * Gives a chained page backward navigation: Previous<T> returns the earlier page as whichever
 * IChainablePage type the caller names.
 */
namespace C9UIAutomation.PageObjects
{
    public interface IChainablePageHasPreviousButton
    {
        T Previous<T>() where T : IChainablePage;
    }
}
