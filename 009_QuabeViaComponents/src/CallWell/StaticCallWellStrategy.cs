/*
 * Supplies the placeholder call-well item shown when a device has no call. One StaticWellItem per
 * device is created up front, so repeated Generate calls hand out the same instances.
 */
using MineTra.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Contracts;
using System;
using C9Logging.Contracts;

namespace QuabeVia.Components.CallWell
{
    public class StaticCallWellStrategy
    {
        private readonly StaticWellItem _micStaticItem;
        private readonly StaticWellItem _lhsStaticItem;
        private readonly StaticWellItem _rhsStaticItem;

        public StaticCallWellStrategy(ILogService logService, ICloudHubService cloudHubService, ITaskFactory taskFactory)
        {
            _micStaticItem = new StaticWellItem(logService, AudioDeviceTarget.Microphone, cloudHubService, taskFactory);
            _lhsStaticItem = new StaticWellItem(logService, AudioDeviceTarget.LhsAudio, cloudHubService, taskFactory);
            _rhsStaticItem = new StaticWellItem(logService, AudioDeviceTarget.RhsAudio, cloudHubService, taskFactory);
        }

        public ICallWellItem Generate(ICallWellItem currentCallWellItem, AudioDeviceTarget device)
        {
            // Any current StaticWellItem is returned unchanged, without checking that it belongs
            // to the requested device.
            if (currentCallWellItem is StaticWellItem)
            {
                return currentCallWellItem;
            }

            switch (device)
            {
                case AudioDeviceTarget.Microphone:
                    return _micStaticItem;
                case AudioDeviceTarget.LhsAudio:
                    return _lhsStaticItem;
                case AudioDeviceTarget.RhsAudio:
                    return _rhsStaticItem;
                default:
                    // Any device other than microphone, left audio and right audio has no
                    // placeholder and throws.
                    throw new ArgumentOutOfRangeException(nameof(device), device, null);
            }
        }
    }
}
