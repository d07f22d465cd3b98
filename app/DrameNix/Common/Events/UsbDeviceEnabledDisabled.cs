/*
 * Prism pub-sub event with an untyped object as its payload.
 */
using Prism.Events;

namespace DrameNix.Common.Events
{
    public class UsbDeviceEnabledDisabled : PubSubEvent<object> { }
}
