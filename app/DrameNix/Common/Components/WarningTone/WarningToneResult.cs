using MineTra.Contracts;
using System.Collections.Generic;
using System.Linq;

namespace DrameNix.Common.Components.WarningTone
{
    /// <summary>
    /// This represent the result of a warning tone strategy.
    /// Call IWarningToneStrategy.CalculateWarningToneResults(Dictionary[string, WarningToneStatus]) to obtain
    /// a list of these.
    /// 
    /// An instance of this class contains a level + a device target based on the strategy taken.
    /// It also possible that no result is returned for a device, and in that case IGatewayService.StopBeepTone will be called.
    /// </summary>
    public class WarningToneResult
    {
        public WarningToneResult(int level, AudioDeviceTarget device, bool beepPlayout)
        {
            Level = level;
            Device = device;
            BeepPlayout = beepPlayout;
        }

        public int Level { get; set; }
        public AudioDeviceTarget Device { get; }
        public bool BeepPlayout { get; set; }
    }

    /// <summary>
    /// Values are passed unchanged to StartBeepTone. Their units are defined by IGatewayService.
    /// </summary>
    public class WarningToneResults : List<WarningToneResult>
    {
        private static readonly int DURATION = 200;
        private static readonly int FREQUENCY = 1400;
        public static readonly int INTERVAL = 15000;

        public static readonly WarningToneResults Default = new WarningToneResults();

        /// <summary>
        /// Returns the results in this list whose device has no entry in other.
        /// </summary>
        public IEnumerable<WarningToneResult> Except(WarningToneResults other)
        {
            return this.Where(x => other.All(o => o.Device != x.Device));
        }

        /// <summary>
        /// Compares this list with the previous one per device. It stops devices that are no longer
        /// present, restarts devices whose level or beep flag changed, and starts new devices.
        /// Devices with no change are left alone, so their running tone is not restarted.
        /// </summary>
        public void Execute(WarningToneResults previousResults, Gateway.IGatewayService gatewayService, long serverTime)
        {
            foreach (var prevResult in previousResults.Except(this))
            {
                gatewayService.StopBeepTone(prevResult.Device);
            }

            foreach (var sameDeviceResult in previousResults.Intersect(this))
            {
                // The last argument is the negation of BeepPlayout.
                gatewayService.StartBeepTone(DURATION, FREQUENCY, sameDeviceResult.Level, INTERVAL, serverTime, sameDeviceResult.Device, !sameDeviceResult.BeepPlayout);
            }

            foreach (var result in Except(previousResults))
            {
                gatewayService.StartBeepTone(DURATION, FREQUENCY, result.Level, INTERVAL, serverTime, result.Device, !result.BeepPlayout);
            }
        }

        /// <summary>
        /// Returns items of other, which is the new list when called from Execute, for devices in
        /// both lists whose level or beep flag differs.
        /// </summary>
        public IEnumerable<WarningToneResult> Intersect(WarningToneResults other)
        {
            return other.Where(o => this.Any(x => x.Device == o.Device && (x.Level != o.Level || x.BeepPlayout != o.BeepPlayout)));
        }
    }
}
