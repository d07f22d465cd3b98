/*
 * Click contract with a plain and a mouse-driven form, plus the inherited context click.
 */
namespace C9UIAutomation.Elements
{
    public interface IClickable : IContextClickable
    {
        void Click();
        void MouseClick();
    }
}
