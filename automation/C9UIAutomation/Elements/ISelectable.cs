/*
 * Clickable element with a read-only selected flag.
 */
namespace C9UIAutomation.Elements
{
    public interface ISelectable : IClickable, IContextClickable
    {
        bool Selected { get; }
    }
}
