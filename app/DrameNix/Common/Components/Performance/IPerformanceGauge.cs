/*
 * Declares settable CPU and memory usage info, separate Vdi copies of both, and a method taking
 * two ints for the Vdi pair.
 */
namespace DrameNix.Common.Components.Performance
{
    public interface IPerformanceGauge
    {
        CpuUsage CpuUsageInfo { get; set; }

        MemoryUsage MemoryUsageInfo { get; set; }

        public CpuUsage VdiCpuInfo { get; set; }
        public MemoryUsage VdiMemoryInfo { get; set; }
        
        public void SetVdiUsageStats(int cpuUsage, int memoryUsage);
    }


}
