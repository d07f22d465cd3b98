/*
 * Holds fixed values for the supported button boards and the USB protocol of the C9 board. Each
 * board class derives from ButtonBoardConstants, so the connect timeout can be read through the
 * board's own name, for example Arturia.DeviceConnectTimeout, next to that board's name and button
 * count. UsbConstants groups the packet type codes, the size limits, the background modes, the
 * device-control sub-commands and the LED indexes.
 */
using System;
using JetBrains.Annotations;

namespace DrameNix.Common.ButtonBoard
{
    [PublicAPI]
    public class ButtonBoardConstants
    {
        public const int DeviceConnectTimeout = 3000;
    }

    public class Akai : ButtonBoardConstants
    {
        public const string Name = "LPD8";
        public const int ButtonCount = 8;
    }
    
    public class Arturia : ButtonBoardConstants
    {
        public const string Name = "Arturia BeatStep";
        public const int ButtonCount = 16;
    }
    
    public class C9ButtonBoardConstants : ButtonBoardConstants
    {
        public const string Name = "C9ButtonBoard";
        public const int ButtonCount = 24;
        public const int DefaultPageCount = 25;
        public const int ExtendedPagesCount = 200;
        
        //pseudo buttons indexes
        public const int CallReleaseIndex = 10000;
        /// <summary>
        /// Together with CallReleaseIndex these run from 10000 to 10004, far above the 24 real
        /// button indexes, so an index of 10000 or more cannot name a physical button.
        /// </summary>
        public const int DualHandsetToggleIndex = 10001;
        public const int TransferHoldIndex = 10002;
        public const int ConferenceHoldIndex = 10003;
        public const int C2CDnD = 10004;
    }
    
    public class UsbConstants
    {
        public const int CLO_BUTTON_BOARD_PROTOCOL_VERSION = 0;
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
        /// Equals CLO_MAX_NUMBER_OF_TICKER_SETS times CLO_MAX_NUMBER_OF_CHARS_PER_TICKER_SETS: 9 ×
        /// 48 = 432.
        /// </summary>
        public const int CLO_MAX_CHAR_PER_TICKER_TAPE_LINE = 432;
        public const UInt32 CLO_SUPERSECRETKEY_REBOOT = 0xAA55A55A; // super secret key
        /// <summary>
        /// Background modes 0, 1 and 2 stand for off, on and blinking.
        /// </summary>
        public const int BUTTON_BOX_BKG_MODE_OFF = 0;
        public const int BUTTON_BOX_BKG_MODE_ON = 1;
        public const int BUTTON_BOX_BKG_MODE_BLINKING = 2;
        public const int DEVCTL_SUBCMD_NOP = 0;
        public const int DEVCTL_SUBCMD_REBOOT = 1;
        public const int CLO_FW_REVISION = 1;
        public const string CLO_MANUFACTURING_DATE = "201701010952";
        public const string CLO_SERIAL_NUMBER = "123456";
        public const int CLO_DEVICE_ID = 0x301; // ! THIS MUST BE CHANGED FOR EVERY NEW DEVICE ! 
        /// <summary>
        /// Same text as C9ButtonBoardConstants.Name. The two are separate constants, so changing
        /// one leaves the other as it is.
        /// </summary>
        public const string DEVICE_NAME = "C9ButtonBoard";
        public const int LEFT_HANDSET_LED_INDEX = 0;
        public const int RIGHT_HANDSET_LED_INDEX = 1;
        public const int DEFAULT_SPEAKER_LED_INDEX = 2;
        public const int STATUS_LED_INDEX = 3;
    }
}
