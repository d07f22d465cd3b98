/*
 * Constants of the board's USB packet protocol: command bytes that identify each packet type,
 * length and text limits, background modes, device-control sub-commands, device identity fields
 * and LED slot numbers.
 */
namespace C9ButtonBoard.Contracts.USB
{
    public class UsbConstants
    {
        public const int CLO_BUTTON_BOARD_PROTOCOL_VERSION = 0x00;

        /// <summary>
        /// ButtonBox writes CLO_PACKET_BUTTON_BOX as the command byte of each button packet it
        /// builds.
        /// </summary>
        public const int CLO_PACKET_BUTTON_BOX = 0x51;
        public const int CLO_PACKET_LEDS = 0x52;
        public const int CLO_PACKET_LCD = 0x53;
        public const int CLO_PACKET_TICKER = 0x54;
        public const int CLO_PACKET_STATUS = 0xA5;
        public const int CLO_PACKET_DEVCTL = 0xA9;
        public const int CLO_PACKET_EVENT = 0x88;

        public const int CLO_PACKET_MAX_LEN = 64;
        public const int CLO_MAX_CHAR_PER_LINE = 9;

        public const int CLO_MAX_NUMBER_OF_TICKER_SETS = 9;
        public const int CLO_MAX_NUMBER_OF_CHARS_PER_TICKER_SETS = 48;
        /// <summary>
        /// Derived limit: 9 sets of 48 characters, 432 in all.
        /// </summary>
        public const int CLO_MAX_CHAR_PER_TICKER_TAPE_LINE = CLO_MAX_NUMBER_OF_TICKER_SETS * CLO_MAX_NUMBER_OF_CHARS_PER_TICKER_SETS;

        public const uint CLO_SUPERSECRETKEY_REBOOT = 0xAA55A55A;

        /// <summary>
        /// Background modes: off, on or blinking.
        /// </summary>
        public const int BUTTON_BOX_BKG_MODE_OFF = 0x00;
        public const int BUTTON_BOX_BKG_MODE_ON = 0x01;
        public const int BUTTON_BOX_BKG_MODE_BLINKING = 0x02;

        public const int DEVCTL_SUBCMD_NOP = 0x0;
        public const int DEVCTL_SUBCMD_REBOOT = 0x1;

        public const int CLO_FW_REVISION = 0x0001;
        public const string CLO_MANUFACTURING_DATE = "201701010952";
        public const string CLO_SERIAL_NUMBER = "123456";
        public const int CLO_DEVICE_ID = 0x301;

        public const string DEVICE_NAME = "C9ButtonBoard";

        /// <summary>
        /// LED slots: left handset, right handset, default speaker and status.
        /// </summary>
        public const int LEFT_HANDSET_LED_INDEX = 0x00;
        public const int RIGHT_HANDSET_LED_INDEX = 0x01;
        public const int DEFAULT_SPEAKER_LED_INDEX = 0x02;
        public const int STATUS_LED_INDEX = 0x03;
    }
}
