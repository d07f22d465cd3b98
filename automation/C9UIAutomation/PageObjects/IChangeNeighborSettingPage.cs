/*
 * A neighbor-setting page with ClickNext to advance. SuppressPrompt and NeighEnabled are
 * read-write properties and can also be changed through SetSuppressPrompt and SetNeighborEnabled.
 */
namespace C9UIAutomation.PageObjects
{
    public interface IChangeNeighborSettingPage : IPageBase, IChangeNeighborSettingPageBase
    {
        bool SuppressPrompt { get; set; }
        bool NeighEnabled { get; set; }
        void ClickNext();
        void SetSuppressPrompt(bool suppressPrompt);
        void SetNeighborEnabled(bool enabled);
    }
}
