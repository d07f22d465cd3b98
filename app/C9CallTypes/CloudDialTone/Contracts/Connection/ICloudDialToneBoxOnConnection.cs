/*
 * Declares a box-on connection that can turn itself into a release box-on connection for a given
 * underlying and audio device.
 */
namespace C9CallTypes.CloudDialTone.Contracts.Connection
{
    using MineTra.Contracts;

    using DrameNix.Common.DialPadState;
    using DrameNix.Common.DialPadState.CallConnections;

    public interface ICloudDialToneBoxOnConnection : IConnection<CloudDialToneBoxedOnInvokeMode>
    {
        /// <summary>
        /// Returns a connection of the same interface, so the result can be invoked again with the
        /// boxed-on modes.
        /// </summary>
        ICloudDialToneBoxOnConnection AsReleaseBoxOnConnection(IConnectionUnderlying underling, AudioDeviceTarget device);
    }
}
