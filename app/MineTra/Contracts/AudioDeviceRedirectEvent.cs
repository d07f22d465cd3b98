/*
 * Lists the audio redirect events in declaration order, numbered from zero.
 */
namespace MineTra.Contracts
{
    public enum AudioDeviceRedirectEvent
    {
        CONNECT,
        DISCONNECT,
        ON_DEVICE_EVENT,
        ON_SDP,
        ON_INPUT_DEVICE_INFO,
        ON_OUTPUT_DEVICE_INFO,
        ON_DEVICE_CHANGE,
        START_WS_SERVER,
        ENABLE_DATA_CHANNEL,
        SEND_DATA_CHANNEL,

        /// <summary>
        /// The two SET_ events follow the ten above, so they take the values ten and eleven.
        /// </summary>
        SET_INPUT_DEVICE_INFO,
        SET_OUTPUT_DEVICE_INFO,
    }
}
