/*
 * Declares a Prism pub-sub event whose payload is a FlyoutLocation value.
 */
using DrameNix.Common.Events;
using Prism.Events;

namespace C9CallTypes.Pbx.Events
{
    public class ClosePbxFlyout : PubSubEvent<FlyoutLocation>
    {
    }
}
