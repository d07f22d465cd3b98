/*
 * Narrows a hub call well to expose its wrapped call-well item, covariant in T.
 */
using DrameNix.Common.CallWell;

namespace DrameNix.Common.DialPadState.CloudHub
{
    public interface ICloudHubCallWell<out T> : ICloudHubCallWell where T : ICallWellItem
    {
        T Underlying { get; }
    }
}
