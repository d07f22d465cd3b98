// Stands in for the mapping of one board key, as Mapping<T> (012) implements it.
using C9ButtonBoard.Contracts.Elements.Buttons;
using C9Logging.Contracts;

namespace C9ButtonBoard.Contracts.Services.Mapping
{
    /// <summary>
    /// Binds an item id to a key; the indexes are negative for keys with no board position.
    /// </summary>
    public interface IMapping
    {
        ILogService LogService { get; }
        string Id { get; }
        int BoardIndex { get; }
        int PageIndex { get; }
        int ButtonBoxIndex { get; }
        int OnPage { get; }
        bool IsLatching { get; }
        bool IsPinned { get; }
        MappingType Type { get; }
        IButtonBoardButton MakeButtonFromMapping();
    }
}
