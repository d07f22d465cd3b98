/*
 * Prism pub-sub event that carries a USB library DeviceInfo payload.
 */
using C9UsbLibrary.Universal;
using Prism.Events;

namespace DrameNix.Common.Events
{
	public class UsbDeviceChanged : PubSubEvent<DeviceInfo> { }
}
