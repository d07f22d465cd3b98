// Stands in for MemoryUsage, which no part holds: a memory reading of the performance gauge, with
// the state the shell warns on.
namespace DrameNix.Common.Components.Performance
{
    public class MemoryUsage
    {
        public AvailableMemoryState State { get; set; }
    }
}
