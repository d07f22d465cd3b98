/*
 * Contract for one runnable input step or chain, carried out by Perform.
 */
namespace C9UIAutomation.Elements
{
    public interface IAction
    {
        void Perform();
    }
}
