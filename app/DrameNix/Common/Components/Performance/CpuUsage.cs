// Stands in for CpuUsage, which no part holds: a processor usage reading of the performance gauge,
// with the state the shell warns on.
namespace DrameNix.Common.Components.Performance
{
    public class CpuUsage
    {
        public CpuUsageState State { get; set; }
    }
}
