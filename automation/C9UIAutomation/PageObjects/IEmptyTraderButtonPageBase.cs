/*
 * Extends the trader button contract with a getter for the empty button's plus-text tool tip.
 */
namespace C9UIAutomation.PageObjects
{
    public interface IEmptyTraderButtonPageBase : ITraderButtonPageBase
    {
        string GetEmptyButtonPlusTextToolTip();
    }

}
