/*
 * Action that groups other actions; Add returns an ICompositeAction, so additions can be chained.
 */
using C9Automation;

namespace C9UIAutomation.Elements
{
    public interface ICompositeAction : IAction
    {
        ICompositeAction Add(IAction action);
    }
}
