/*
 * Records one configured board position for an id: its index and whether it latches or is pinned.
 * The mapping service groups these per id and later turns them into typed mappings.
 */
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Services.Mapping;

namespace QuabeVia.Components.ButtonBoard.UsbNew
{
    public class RawMapping : IRawMapping
    {
        public RawMapping(int index, bool isLatching, bool isPinned)
        {
            Index = index;
            IsLatching = isLatching;
            IsPinned = isPinned;
        }

        public int Index { get; }
        public bool IsLatching { get; }
        public bool IsPinned { get; }
    }
}
