using DrameNix.Common.Components.Core;

namespace C9UIAutomation.PageObjects
{
    /// <summary>
    /// Name and GetName both give the profile name.
    /// </summary>
    public interface IAudioProfileItemPage : IPageBase
    {
        string Name { get; }
        void Delete();
        string GetName();
    }
}
