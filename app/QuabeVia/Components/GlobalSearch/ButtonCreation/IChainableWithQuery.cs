/*
 * Async query step that takes the CancellationTokenSource itself, not a token, and yields a bool.
 */
namespace QuabeVia.Components.GlobalSearch.ButtonCreation
{
    using System.Threading;
    using System.Threading.Tasks;

    public interface IChainableWithQuery
    {
        Task<bool> StartQueryAsync(CancellationTokenSource cancellationTokenSource);

        string Description { get; }
    }
}
