/*
 * Smallest click contract, a context click, which IClickable and the other click contracts extend.
 */
namespace C9UIAutomation.Elements
{
    public interface IContextClickable
    {
        void ContextClick();
    }
}
