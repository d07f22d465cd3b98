/*
 * Contract for trader window content pages, which expose only a Type string.
 */
namespace C9UIAutomation.PageObjects
{
    public interface ITraderwindowContentPageBase
    {
        string Type { get; }

    }
}
