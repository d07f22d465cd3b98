/*
 * Chain driver: AddStep returns the service, so calls can be written as AddStep(a).AddStep(b).
 */
namespace QuabeVia.Components.GlobalSearch.ButtonCreation
{
    public interface IChainableService
    {
        IChainableService AddStep(IChainable step);

        void Launch(object parameter);

        void MoveNext(object parameter);

        void MovePrevious();

        IChainable Current { get; }

        void Reset();
    }
}
