/*
 * Four values; default(FloatButtonChangeMode) is None, the first and zero.
 */
namespace C9CloudHub.Contracts.Modes
{
    public enum FloatButtonChangeMode
    {
        None,
        Add,
        Remove,
        RemovedFromPageAndAddedToFloat
    }
}
