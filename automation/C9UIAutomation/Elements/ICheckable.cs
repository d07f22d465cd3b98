/*
 * Checkable control that reads its check state and sets it, where the check argument defaults to
 * true, on top of click support.
 */
namespace C9UIAutomation.Elements
{
    public interface ICheckable : IClickable, IContextClickable
    {
        bool Checked { get; }
        void Check(bool check = true);
    }
}
