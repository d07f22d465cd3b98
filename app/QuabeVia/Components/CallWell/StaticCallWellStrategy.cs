/*
 * Keeps one StaticWellItem per audio device (microphone, left handset, right handset), created in
 * the constructor and shared across calls. Generate returns the item for the requested device
 * unless the current item is already a StaticWellItem, which is returned unchanged even if it
 * belongs to another device. Any other device throws ArgumentOutOfRangeException.
 */
using C9CloudHub.Elements.CallWells;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.Concurrency;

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
			_lhsStaticItem = new StaticWellItem(logService, AudioDeviceTarget.LeftHandset, cloudHubService, taskFactory);
			_rhsStaticItem = new StaticWellItem(logService, AudioDeviceTarget.RightHandset, cloudHubService, taskFactory);
		}

		public ICallWellItem Generate(ICallWellItem currentCallWellItem, AudioDeviceTarget device)
		{
			if (currentCallWellItem is StaticWellItem)
			{
				return currentCallWellItem;
			}

			switch (device)
			{
				case AudioDeviceTarget.Microphone:
					return _micStaticItem;
				case AudioDeviceTarget.LeftHandset:
					return _lhsStaticItem;
				case AudioDeviceTarget.RightHandset:
					return _rhsStaticItem;
				default:
					throw new System.ArgumentOutOfRangeException(nameof(device), device, null);
			}
		}
	}
}
