/*
 * Typed chain step: covariant T lets IChainable<Derived> serve as IChainable<Base>.
 */
namespace QuabeVia.Components.GlobalSearch.ButtonCreation
{
    public interface IChainable<out T> : IChainable
    {
        T Parameter { get; }
    }
}
