/*
 * Represents a page selector entry with a read-write name and enabled flag.
 */
namespace C9UIAutomation.PageObjects
{
    public interface IPageSelectPanel
    {
        string Name { get; set; }
        bool IsEnabled { get; set; }
    }
}
