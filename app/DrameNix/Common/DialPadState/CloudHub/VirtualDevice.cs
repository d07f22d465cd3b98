/*
 * The two displays and the IO part of a CloudHub.
 */
namespace DrameNix.Common.DialPadState.CloudHub {
    public enum VirtualDevice {
        DisplayOne,
        DisplayTwo,
        IO
    }
}
