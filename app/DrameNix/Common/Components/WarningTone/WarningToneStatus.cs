/*
 * Immutable status of one call, built by the warning tone service; the shared NoWarning instance
 * has an empty key, the minimum level and no playout.
 */
using MineTra.Contracts;

namespace DrameNix.Common.Components.WarningTone
{
    public class WarningToneStatus
    {
        /// <summary>
        /// Callers compare with this instance by reference, so it must stay one shared object.
        /// </summary>
        public static readonly WarningToneStatus NoWarning = new WarningToneStatus();

        private WarningToneStatus()
            : this(string.Empty, WarningToneService.WARNING_TONE_MIN_LEVEL, AudioDeviceTarget.Speaker, false)
        {
        }

        public WarningToneStatus(string key, int level, AudioDeviceTarget device, bool beepPlayout)
        {
            Key = key;
            Level = level;
            Device = device;
            BeepPlayout = beepPlayout;
        }


        public string Key { get; }
        public int Level { get; }
        public AudioDeviceTarget Device { get; }
        public bool BeepPlayout { get; }
    }
}
