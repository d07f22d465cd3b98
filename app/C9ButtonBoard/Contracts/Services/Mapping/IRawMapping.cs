// Stands in for a key position read from the saved board configuration, as RawMapping (012)
// implements it.
namespace C9ButtonBoard.Contracts.Services.Mapping
{
    public interface IRawMapping
    {
        int Index { get; }
        bool IsLatching { get; }
        bool IsPinned { get; }
    }
}
