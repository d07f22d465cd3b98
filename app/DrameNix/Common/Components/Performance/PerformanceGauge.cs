// Stands in for PerformanceGauge, which CommonModule registers (auto-activated) and no part holds:
// it samples the program's processor use and the machine's memory load, marks each Red at the
// report thresholds of the application settings, takes the VDI figures the media gateway reports,
// and publishes itself (PerformanceChanged) for the shell's status line.
using System;
using System.Diagnostics;
using System.Threading;
using C9Logging.Contracts;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Events;
using Prism.Events;

namespace DrameNix.Common.Components.Performance
{
    public class PerformanceGauge : IPerformanceGauge
    {
        /// <summary>
        /// The first sample runs one interval after construction. Until then, all four readings
        /// stay as their constructor defaults and both descriptions stay empty.
        /// </summary>
        private static readonly TimeSpan SampleInterval = TimeSpan.FromSeconds(30);

        private readonly IEventAggregator _eventAggregator;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private readonly ILogService _logService;
        /// <summary>
        /// The timer is held in a field so it stays referenced for as long as this gauge is.
        /// </summary>
        private readonly Timer _timer;
        /// <summary>
        /// This value and _lastSample are the baseline for the next processor-time difference. The
        /// constructor seeds both, so the first sample covers the time since construction.
        /// </summary>
        private TimeSpan _lastProcessorTime;
        private DateTime _lastSample;

        public PerformanceGauge(IEventAggregator eventAggregator, IApplicationSettingsCacheService applicationSettingsCacheService, ILogService logService)
        {
            _eventAggregator = eventAggregator;
            _applicationSettingsCacheService = applicationSettingsCacheService;
            _logService = logService;
            CpuUsageInfo = new CpuUsage();
            MemoryUsageInfo = new MemoryUsage();
            VdiCpuInfo = new CpuUsage();
            VdiMemoryInfo = new MemoryUsage();
            StateInfo = string.Empty;
            VdiStateInfo = string.Empty;
            _lastProcessorTime = Process.GetCurrentProcess().TotalProcessorTime;
            _lastSample = DateTime.UtcNow;
            // The callback runs on thread pool threads, so Sample and its PerformanceChanged
            // publish happen off the UI thread.
            _timer = new Timer(_ => Sample(), null, SampleInterval, SampleInterval);
        }

        public CpuUsage CpuUsageInfo { get; set; }

        public MemoryUsage MemoryUsageInfo { get; set; }

        public CpuUsage VdiCpuInfo { get; set; }

        public MemoryUsage VdiMemoryInfo { get; set; }

        /// <summary>
        /// Empty while the readings are under the thresholds, else what is over them.
        /// </summary>
        public string StateInfo { get; private set; }

        public string VdiStateInfo { get; private set; }

        /// <summary>
        /// The VDI figures are checked against the same thresholds as the local ones, and their
        /// description is prefixed "VDI ". They are published at once rather than on the next timer
        /// tick.
        /// </summary>
        public void SetVdiUsageStats(int cpuUsage, int memoryUsage)
        {
            VdiCpuInfo = new CpuUsage { State = CpuState(cpuUsage) };
            VdiMemoryInfo = new MemoryUsage { State = MemoryState(memoryUsage) };
            VdiStateInfo = Describe("VDI ", cpuUsage, memoryUsage);
            _eventAggregator.GetEvent<PerformanceChanged>().Publish(this);
        }

        private void Sample()
        {
            try
            {
                var now = DateTime.UtcNow;
                var processorTime = Process.GetCurrentProcess().TotalProcessorTime;
                // This is processor time used, divided by wall time across all cores. For example,
                // 60,000 ms of processor time over a 30,000 ms interval on 4 cores gives
                // 100*60000/(30000*4) = 50, with any fraction truncated by the int cast.
                var cpuUsage = (int)(100 * (processorTime - _lastProcessorTime).TotalMilliseconds / ((now - _lastSample).TotalMilliseconds * Environment.ProcessorCount));
                _lastProcessorTime = processorTime;
                _lastSample = now;

                var memoryInfo = GC.GetGCMemoryInfo();
                // This is the machine's memory load as a whole percent of the memory the GC sees.
                // For example, 6 GB loaded of 8 GB gives 75. A zero total reads as 0 instead of
                // dividing by zero.
                var memoryUsage = memoryInfo.TotalAvailableMemoryBytes > 0 ? (int)(100 * memoryInfo.MemoryLoadBytes / memoryInfo.TotalAvailableMemoryBytes) : 0;

                CpuUsageInfo = new CpuUsage { State = CpuState(cpuUsage) };
                MemoryUsageInfo = new MemoryUsage { State = MemoryState(memoryUsage) };
                StateInfo = Describe(string.Empty, cpuUsage, memoryUsage);
                // The remote warning is logged only when a reading is over a threshold, but every
                // sample is published.
                if (StateInfo.Length > 0)
                {
                    _logService.Warn($"performance cpu={cpuUsage}% memory={memoryUsage}%", Loggers.Remote);
                }

                _eventAggregator.GetEvent<PerformanceChanged>().Publish(this);
            }
            catch (Exception ex)
            {
                _logService.Error(ex, "Performance sample failed.");
            }
        }

        /// <summary>
        /// The threshold is inclusive and is read from the settings at every call. With a threshold
        /// of 80, a usage of 80 is already Red.
        /// </summary>
        private CpuUsageState CpuState(int cpuUsage) =>
            cpuUsage >= _applicationSettingsCacheService.CpuUsageReportPercentageThreshold ? CpuUsageState.Red : CpuUsageState.Normal;

        private AvailableMemoryState MemoryState(int memoryUsage) =>
            memoryUsage >= _applicationSettingsCacheService.MemoryUsageReportPercentageThreshold ? AvailableMemoryState.Red : AvailableMemoryState.Normal;

        /// <summary>
        /// With the prefix "VDI ", CPU 90 and memory 85 both over their thresholds, the result is
        /// "VDI CPU usage 90%, VDI memory usage 85%". The comma appears only when both parts are
        /// present.
        /// </summary>
        private string Describe(string prefix, int cpuUsage, int memoryUsage)
        {
            var over = string.Empty;
            if (CpuState(cpuUsage) == CpuUsageState.Red)
            {
                over = $"{prefix}CPU usage {cpuUsage}%";
            }

            if (MemoryState(memoryUsage) == AvailableMemoryState.Red)
            {
                over += (over.Length > 0 ? ", " : string.Empty) + $"{prefix}memory usage {memoryUsage}%";
            }

            return over;
        }
    }
}
