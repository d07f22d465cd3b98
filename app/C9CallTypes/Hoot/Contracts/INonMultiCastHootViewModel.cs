// Stands in for the non-multicast hoot button contract that NonMultiCastHootViewModel implements; callers invoke it and connect it.
using C9CallTypes.Composite.Contracts;
using DrameNix.Common.DialPadState;

namespace C9CallTypes.Hoot.Contracts
{
    public interface INonMultiCastHootViewModel : IButtonDialPadItem, IInvokable<CompositeInvokeMode>
    {
    }
}
