/*
 * Names which virtual screen something targets.
 */
namespace DrameNix.Common.DialPadState.CloudHub {
    public interface ICloudHubVirtualScreenAware {
        VirtualDevice TargetScreen { get; }
    }
}
