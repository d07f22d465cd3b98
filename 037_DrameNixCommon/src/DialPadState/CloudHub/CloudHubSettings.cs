/*
 * Gathers fixed lookup tables and numeric codes: a button table, LED specs keyed by connection
 * state and by function state, enums for command, status, bootloader, component, colour and icon
 * codes, and tables of RGB and intensity numbers. The only work done is in the static constructor.
 * It runs once before first use and turns every Colors entry into a frozen WPF brush stored in
 * Brushes, keyed by that colour's number cast to int. Two extension methods move a command code
 * between the general and LCD command enums by number alone. Every table is a public static field
 * whose contents are shared by all callers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Media;
using DrameNix.Common.DialPadState.CloudHub.Packet;
using DrameNix.Common.FunctionKeys;

namespace DrameNix.Common.DialPadState.CloudHub
{
    /// <summary>
    /// Being static, the class can host the extension methods at its end. The nested enum Color
    /// hides System.Drawing.Color and System.Windows.Media.Color everywhere inside the class, which
    /// is why the static constructor writes both out in full.
    /// </summary>
    public static class CloudHubSettings
    {
        /// <summary>
        /// These are const, so any assembly that reads them gets the number copied in at compile
        /// time and must be rebuilt to see a change; no code in this class reads them.
        /// </summary>
        public const int BlinkCycle = 75;
        public const int BlinkRate = 3;
        public const int HoldRecallBlinkRate = 4;


        /// <summary>
        /// Sixty-one rows, each giving a ButtonType, an index that restarts at 0 within each type,
        /// and two codes. In every row the second code is the first plus 128, that is the first
        /// with its 0x80 bit set, the same pairing PlugEventCodes uses; keep that when adding a
        /// row. No first code repeats, so searching by it finds at most one row. The Dialpad
        /// indices 0 to 11 are the keys of CloudHubDialPadIndexCharacterMap, so Dialpad index 9
        /// maps to "*" and 11 to "#".
        /// </summary>
        public static List<CloudHubButton> CloudHubButtons = new List<CloudHubButton>()
        {
            new CloudHubButton(ButtonType.Button, 0, 53, 181),   // Button 1
            new CloudHubButton(ButtonType.Button, 1, 58, 186),   // Button 2
            new CloudHubButton(ButtonType.Button, 2, 60, 188),   // Button 3
            new CloudHubButton(ButtonType.Button, 3, 38, 166),   // Button 4
            new CloudHubButton(ButtonType.Button, 4, 47, 175),   // Button 5
            new CloudHubButton(ButtonType.Button, 5, 46, 174),   // Button 6
            new CloudHubButton(ButtonType.Button, 6, 45, 173),   // Button 7
            new CloudHubButton(ButtonType.Button, 7, 55, 183),   // Button 8
            new CloudHubButton(ButtonType.Button, 8, 54, 182),   // Button 9
            new CloudHubButton(ButtonType.Button, 9, 44, 172),   // Button 10
            new CloudHubButton(ButtonType.Button, 10, 43, 171),  // Button 11
            new CloudHubButton(ButtonType.Button, 11, 42, 170),  // Button 12
            new CloudHubButton(ButtonType.Button, 12, 41, 169),  // Button 13
            new CloudHubButton(ButtonType.Button, 13, 27, 155),  // Button 14
            new CloudHubButton(ButtonType.Button, 14, 26, 154),  // Button 15
            new CloudHubButton(ButtonType.Button, 15, 25, 153),  // Button 16
            new CloudHubButton(ButtonType.Button, 16, 35, 163),  // Button 17
            new CloudHubButton(ButtonType.Button, 17, 34, 162),  // Button 18
            new CloudHubButton(ButtonType.Button, 18, 24, 152),  // Button 19
            new CloudHubButton(ButtonType.Button, 19, 23, 151),  // Button 20
            new CloudHubButton(ButtonType.Button, 20, 22, 150),  // Button 21
            new CloudHubButton(ButtonType.Button, 21, 21, 149),  // Button 22
            new CloudHubButton(ButtonType.Button, 22, 9, 137),   // Button 23
            new CloudHubButton(ButtonType.Button, 23, 7, 135),   // Button 24
            new CloudHubButton(ButtonType.Button, 24, 6, 134),   // Button 25
            new CloudHubButton(ButtonType.Button, 25, 5, 133),   // Button 26
            new CloudHubButton(ButtonType.Button, 26, 15, 143),  // Button 27
            new CloudHubButton(ButtonType.Button, 27, 14, 142),  // Button 28
            new CloudHubButton(ButtonType.Button, 28, 4, 132),   // Button 29
            new CloudHubButton(ButtonType.Button, 29, 3, 131),   // Button 30
            new CloudHubButton(ButtonType.Button, 30, 2, 130),   // Button 31
            new CloudHubButton(ButtonType.Button, 31, 1, 129),   // Button 32
            new CloudHubButton(ButtonType.Context, 0, 36, 164),  // Diversion Context 1
            new CloudHubButton(ButtonType.Context, 1, 78, 206),  // Intercom
            new CloudHubButton(ButtonType.Context, 2, 33, 161),  // Unassigned Context 1
            new CloudHubButton(ButtonType.Context, 3, 13, 141),  // Hotline
            new CloudHubButton(ButtonType.Context, 4, 63, 191),  // Call Upgrade
            new CloudHubButton(ButtonType.Context, 5, 62, 190),  // Three Way Call
            new CloudHubButton(ButtonType.Dialpad, 0, 8, 136),    // Dialpad 1
            new CloudHubButton(ButtonType.Dialpad, 1, 12, 140),   // Dialpad 2
            new CloudHubButton(ButtonType.Dialpad, 2, 50, 178),   // Dialpad 3
            new CloudHubButton(ButtonType.Dialpad, 3, 66, 194),   // Dialpad 4
            new CloudHubButton(ButtonType.Dialpad, 4, 69, 197),   // Dialpad 5
            new CloudHubButton(ButtonType.Dialpad, 5, 79, 207),   // Dialpad 6
            new CloudHubButton(ButtonType.Dialpad, 6, 77, 205),   // Dialpad 7
            new CloudHubButton(ButtonType.Dialpad, 7, 76, 204),   // Dialpad 8
            new CloudHubButton(ButtonType.Dialpad, 8, 75, 203),   // Dialpad 9
            new CloudHubButton(ButtonType.Dialpad, 9, 65, 193),   // Dialpad *
            new CloudHubButton(ButtonType.Dialpad, 10, 64, 192),  // Dialpad 0
            new CloudHubButton(ButtonType.Dialpad, 11, 74, 202),  // Dialpad #
            new CloudHubButton(ButtonType.Settings, 0, 73, 201),  // Setting
            new CloudHubButton(ButtonType.VolumeDown, 0, 72, 200), // Volume down
            new CloudHubButton(ButtonType.VolumeUp, 0, 71, 199),   // Volume up
            new CloudHubButton(ButtonType.Group, 0, 57, 185),     // Call Upgrade
            new CloudHubButton(ButtonType.Group, 1, 17, 145),     // Helpline
            new CloudHubButton(ButtonType.Group, 2, 37, 165),     // Diverts
            new CloudHubButton(ButtonType.Handset, 0, 56, 184),   // Intercom
            new CloudHubButton(ButtonType.Handset, 1, 16, 144),   // Hotline
            new CloudHubButton(ButtonType.Handset, 2, 31, 159),   // Divert 1
            new CloudHubButton(ButtonType.Hold, 0, 51, 179),      // Hold
            new CloudHubButton(ButtonType.Release, 0, 11, 139)    // End
        };

        /// <summary>
        /// One LED spec per listed connection state; an unlisted key makes the indexer throw
        /// KeyNotFoundException, so use TryGetValue where a state may be absent. A duplicate key
        /// throws during type initialisation, and every later use of the class then fails with
        /// TypeInitializationException. The arguments are Color and Intensity enum members, not RGB
        /// numbers. Static field initializers run in textual order before the static constructor,
        /// so while these entries are built, Colors and Intensities are still null and Brushes is
        /// not yet filled.
        /// </summary>
        public static Dictionary<ConnectionStateKey, CloudHubLed> CloudHubLeds = new Dictionary<ConnectionStateKey, CloudHubLed>()
        {
            { ConnectionStateKey.Offline,       new CloudHubLed(Color.BLACK) },
            { ConnectionStateKey.Idle,          new CloudHubLed(Color.WHITE) },
            {ConnectionStateKey.AllBusy,       new CloudHubLed(Color.DarkGreenBackgroundColor, Color.GreenBackgroundColor, Intensity.High) },
            {ConnectionStateKey.IBusy,         new CloudHubLed(Color.GREEN) },
            { ConnectionStateKey.IHold,         new CloudHubLed(Color.AmberBackgroundColor) },
            { ConnectionStateKey.Ring,          new CloudHubLed(Color.RedBackgroundColor, Color.WHITE, Intensity.Low) },
            { ConnectionStateKey.Rung,          new CloudHubLed(Color.GreenBackgroundColor, Color.WHITE, Intensity.High) },
            {ConnectionStateKey.UBusy,         new CloudHubLed(Color.DarkGreenBackgroundColor, Color.WHITE) },
            { ConnectionStateKey.Busy,          new CloudHubLed(Color.RED, Color.RED) },
            {ConnectionStateKey.UHold,         new CloudHubLed(Color.BrownBackgroundColor) },
            { ConnectionStateKey.XHold,         new CloudHubLed(Color.AmberBackgroundColor) },
{ConnectionStateKey.Highlighted,   new CloudHubLed(Color.GREEN, Color.WHITE, Intensity.High)}
        };

        /// <summary>
        /// Same shape as CloudHubLeds but keyed by FunctionState, with four entries; On and
        /// Preselect differ only in their second colour.
        /// </summary>
        public static Dictionary<FunctionState, CloudHubLed> CloudHubFunctionLeds = new Dictionary<FunctionState, CloudHubLed>()
        {
            { FunctionState.Off,       new CloudHubLed(Color.BLACK) },
            { FunctionState.On,          new CloudHubLed(Color.WHITE, Color.WHITE, Intensity.High) },
            {FunctionState.Preselect,    new CloudHubLed(Color.WHITE, Color.BLACK, Intensity.High) },
            {FunctionState.Ptt,    new CloudHubLed(Color.DarkGreenBackgroundColor, Color.GreenBackgroundColor, Intensity.High) },
        };

        /// <summary>
        /// Every member has an explicit value, so declaration order means nothing here: 60 to 65
        /// are listed after 68 to 72, and 66, 67 and 70 are not used. Numbers 0 to 3, 59, 68, 69,
        /// 126 and 127 carry matching names in RegistrationCommandCodesLcd. But 4 to 8 also exist
        /// there under different names, which matters for the by-number conversion at the end of
        /// the class.
        /// </summary>
        public enum RegistrationCommandCodes
        {
            PowerOff = 0,
            RebootToApp = 1,
            RebootToBootloader = 2,
            SetBootMode = 3,
            ResetCodecLhs = 4,
            ResetCodecRhs = 5,
            ResetCodecInt = 6,
            ResetCodecExt = 7,
            EnableCodecLhs = 8,
            DisableCodecLhs = 9,
            EnableCodecRhs = 10,
            DisableCodecRhs = 11,
            EnableCodecInt = 12,
            DisableCodecInt = 13,
            EnableCodecExt = 14,
            DisableCodecExt = 15,
            CodecLhsMuteP = 16,
            CodecLhsUnmuteP = 17,
            CodecLhsMuteR = 18,
            CodecLhsUnmuteR = 19,
            CodecLhsVolumeUp = 20,
            CodecLhsVolumeDown = 21,
            CodecRhsMuteP = 22,
            CodecRhsUnmuteP = 23,
            CodecRhsMuteR = 24,
            CodecRhsUnmuteR = 25,
            CodecRhsVolumeUp = 26,
            CodecRhsVolumeDown = 27,
            CodecIntMuteP = 28,
            CodecIntUnmuteP = 29,
            CodecIntMuteR = 30,
            CodecIntUnmuteR = 31,
            CodecIntVolumeUp = 32,
            CodecIntVolumeDown = 33,
            CodecIntAmpEnable = 34,
            CodecIntAmpDisable = 35,
            CodecIntAmpGainMin = 36,
            CodecIntAmpGainLow = 37,
            CodecIntAmpGainMid = 38,
            CodecIntAmpGainHigh = 39,
            CodecExtMuteP = 40,
            CodecExtUnmuteP = 41,
            CodecExtMuteR = 42,
            CodecExtUnmuteR = 43,
            CodecExtVolumeUp = 44,
            CodecExtVolumeDown = 45,
            MicLedOn = 46,
            MicLedOff = 47,
            ResetLcdCpu1 = 48,
            ResetLcdCpu2 = 49,
            SetBootModeLcdCpu1 = 50,
            SetBootModeLcdCpu2 = 51,
            ClearBootModeLcdCpu1 = 52,
            ClearBootModeLcdCpu2 = 53,
            ResetKeyboard = 54,
            LockKeyboard = 55,
            UnLockKeyboard = 56,
            LedOff = 57,
            LedOn = 58,
            KeepAlive = 59,
            KeepAliveEnable = 68,
            KeepAliveDisable = 69,
            GetRhsStatus = 71,
            GetLhsStatus = 72,
            UsbHub1VBusEnable = 60,
            UsbHub1VBusDisable = 61,
            UsbHub2VBusEnable = 62,
            UsbHub2VBusDisable = 63,
            UsbHub1Reset = 64,
            UsbHub2Reset = 65,
            Status = 126,
            PageNumber = 127
        }

        /// <summary>
        /// Shares its numbers with RegistrationCommandCodes wherever the names match. Value 70
        /// (P2_WDT_SERVICE_DISABLE) has no counterpart there, so converting it gives an unnamed
        /// RegistrationCommandCodes value.
        /// </summary>
        public enum RegistrationCommandCodesLcd
        {
            P2_PWR_OFF = 0,
            P2_REBOOT_TO_APP = 1,
            P2_REBOOT_TO_BTLDR = 2,
            P2_SET_BOOT_MODE = 3,
            P2_SET_BACKLIGHT_FULL = 4,
            P2_SET_BACKLIGHT_OFF = 5,
            P2_SET_BACKLIGHT_MID = 6,
            P2_SET_BACKLIGHT_INCREASE = 7,
            P2_SET_BACKLIGHT_DECREASE = 8,
            P2_KEEP_ALIVE = 59,
            P2_KEEP_ALIVE_ENABLE = 68,
            P2_KEEP_ALIVE_DISABLE = 69,
            P2_WDT_SERVICE_DISABLE = 70,
            P2_STATUS = 126,
            P2_PAGE_NUM = 127
        }

        /// <summary>
        /// Each Released value is the matching Pressed value with the 0x80 bit set: 0x71 | 0x80 =
        /// 0xF1 and 0x70 | 0x80 = 0xF0. Bit 7 alone tells press from release, and the remaining
        /// bits tell Lhs (0x71) from Rhs (0x70).
        /// </summary>
        public enum PlugEventCodes
        {
            LhsPinPressed = 0x71,
            LhsPinReleased = 0xF1,

            RhsPinReleased = 0xF0,
            RhsPinPressed = 0x70,
        }

        /// <summary>
        /// Codes fall into groups bracketed by a GLOBAL_STATUS_MIN_x and GLOBAL_STATUS_MAX_x pair,
        /// with each group's members strictly between its bounds. A code's group can therefore be
        /// found by range tests; for example 0x44 lies between MIN_UART 0x43 and MAX_UART 0x53. The
        /// I2C, SPI, DMA, CRC, USB, SWD and TIMER groups have bounds only, with no members between
        /// them.
        /// </summary>
        public enum GlobalStatus
        {
            GLOBAL_STATUS_MIN = 0,

            GLOBAL_STATUS_MIN_COMMON = 0x01,
            GLOBAL_STATUS_OK = 0x02,
            GLOBAL_STATUS_ERROR = 0x03,
            GLOBAL_STATUS_NOT_FOUND = 0x04,
            GLOBAL_STATUS_INITIALIZING = 0x05,
            GLOBAL_STATUS_CONFIGURING = 0x06,
            GLOBAL_STATUS_CONFIGURED = 0x07,
            GLOBAL_STATUS_IDLE = 0x08,
            GLOBAL_STATUS_READY = 0x09,
            GLOBAL_STATUS_PENDING = 0x0a,
            READ = 0x0b,
            GLOBAL_STATUS_READING = 0x0c,
            GLOBAL_STATUS_READ_OK = 0x0d,
            GLOBAL_STATUS_READ_ERROR = 0x0e,
            GLOBAL_STATUS_PENDING_WRITE = 0x0f,
            GLOBAL_STATUS_WRITING = 0x10,
            GLOBAL_STATUS_WRITE_OK = 0x11,
            GLOBAL_STATUS_WRITE_ERROR = 0x12,
            GLOBAL_STATUS_MEM_ADDRESS_INVALID = 0x13,
            GLOBAL_STATUS_MEM_OK = 0x14,
            GLOBAL_STATUS_MEM_FAIL = 0x15,
            GLOBAL_STATUS_MEM_OVERFLOW = 0x16,
            GLOBAL_STATUS_MEM_EMPTY = 0x17,
            GLOBAL_STATUS_MEM_CORRUPTED = 0x18,
            GLOBAL_STATUS_INVALID_ARGUMENTS = 0x19,
            GLOBAL_STATUS_INVALID_POINTER = 0x1a,
            GLOBAL_STATUS_INVALID_ADDRESS = 0x1b,
            GLOBAL_STATUS_INVALID_VALUE = 0x1c,
            GLOBAL_STATUS_VALUE_OUT_OF_RANGE = 0x1d,
            GLOBAL_STATUS_NOT_SUPPORTED = 0x1e,
            GLOBAL_STATUS_MAX_COMMON = 0x1f,

            GLOBAL_STATUS_MIN_CLOCK = 0x20,
            GLOBAL_STATUS_CLOCK_OK = 0x21,
            GLOBAL_STATUS_CLOCK_FAIL = 0x22,
            GLOBAL_STATUS_CLOCK_HSI_ACTIVE = 0x23,
            GLOBAL_STATUS_CLOCK_HSI_DEACTIVE = 0x24,
            GLOBAL_STATUS_CLOCK_HSE_ACTIVE = 0x25,
            GLOBAL_STATUS_CLOCK_HSE_DEACTIVE = 0x26,
            GLOBAL_STATUS_CLOCK_LSI_ACTIVE = 0x27,
            GLOBAL_STATUS_CLOCK_LSI_DEACTIVE = 0x28,
            GLOBAL_STATUS_CLOCK_LSE_ACTIVE = 0x29,
            GLOBAL_STATUS_CLOCK_LSE_DEACTIVE = 0x2a,
            GLOBAL_STATUS_MAX_CLOCK = 0x2b,

            GLOBAL_STATUS_MIN_CPU = 0x2c,
            GLOBAL_STATUS_CPU_OK = 0x2d,
            GLOBAL_STATUS_CPU_HALT = 0x2e,
            GLOBAL_STATUS_CPU_ACTIVE = 0x2f,
            GLOBAL_STATUS_CPU_SLEEP = 0x30,
            GLOBAL_STATUS_CPU_DEEP_SLEEP = 0x31,
            GLOBAL_STATUS_CPU_STOP = 0x32,
            GLOBAL_STATUS_CPU_STANDBY = 0x33,
            GLOBAL_STATUS_CPU_HIBERNATE = 0x34,
            GLOBAL_STATUS_CPU_HARD_FAULT = 0x35,
            GLOBAL_STATUS_CPU_MEM_FAULT = 0x36,
            GLOBAL_STATUS_CPU_BUS_FAULT = 0x37,
            GLOBAL_STATUS_CPU_IS_MASTER = 0x38,
            GLOBAL_STATUS_CPU_IS_SLAVE = 0x39,
            GLOBAL_STATUS_MAX_CPU = 0x3a,

            GLOBAL_STATUS_MIN_POWER = 0x3b,
            GLOBAL_STATUS_POWER_OK = 0x3c,
            GLOBAL_STATUS_POWER_LOW_VOLTAGE = 0x3d,
            GLOBAL_STATUS_POWER_LIMIT_REACHED = 0x3e,
            GLOBAL_STATUS_POWER_IDLE = 0x3f,
            GLOBAL_STATUS_POWER_ACTIVE = 0x40,
            GLOBAL_STATUS_POWER_FAIL = 0x41,
            GLOBAL_STATUS_MAX_POWER = 0x42,

            GLOBAL_STATUS_MIN_UART = 0x43,
            GLOBAL_STATUS_UART_OK = 0x44,
            GLOBAL_STATUS_UART_NOT_FOUND = 0x45,
            GLOBAL_STATUS_UART_INITIALIZING = 0x46,
            GLOBAL_STATUS_UART_CONFIGURED = 0x47,
            GLOBAL_STATUS_UART_INCORRECT_SETTINGS = 0x48,
            GLOBAL_STATUS_UART_IDLE = 0x49,
            GLOBAL_STATUS_UART_ACTIVE = 0x4a,
            GLOBAL_STATUS_UART_USE_POLL = 0x4b,
            GLOBAL_STATUS_UART_USE_INTERRUPTS = 0x4c,
            GLOBAL_STATUS_UART_USE_DMA = 0x4d,
            GLOBAL_STATUS_UART_RX_OK = 0x4e,
            GLOBAL_STATUS_UART_TX_OK = 0x4f,
            GLOBAL_STATUS_UART_RX_ERROR = 0x50,
            GLOBAL_STATUS_UART_TX_ERROR = 0x51,
            GLOBAL_STATUS_UART_DRIVER_ERROR = 0x52,
            GLOBAL_STATUS_MAX_UART = 0x53,

            GLOBAL_STATUS_MIN_I2C = 0x54,
            GLOBAL_STATUS_MAX_I2C = 0x55,

            GLOBAL_STATUS_MIN_SPI = 0x56,
            GLOBAL_STATUS_MAX_SPI = 0x57,

            GLOBAL_STATUS_MIN_DMA = 0x58,
            GLOBAL_STATUS_MAX_DMA = 0x59,

            GLOBAL_STATUS_MIN_CRC = 0x5a,
            GLOBAL_STATUS_MAX_CRC = 0x5b,

            GLOBAL_STATUS_MIN_USB_IN = 0x5c,
            GLOBAL_STATUS_MAX_USB_IN = 0x5d,
            GLOBAL_STATUS_MIN_USB_OUT = 0x5e,
            GLOBAL_STATUS_MAX_USB_OUT = 0x5f,

            GLOBAL_STATUS_MIN_LED = 0x60,
            GLOBAL_STATUS_LED_OK = 0x61,
            GLOBAL_STATUS_LED_NOT_FOUND = 0x62,
            GLOBAL_STATUS_LED_DRIVER_ERROR = 0x63,
            GLOBAL_STATUS_LED_PATTERN_OK = 0x64,
            GLOBAL_STATUS_LED_PATTERN_ERROR = 0x65,
            GLOBAL_STATUS_LED_PATTERN_INVALID = 0x66,
            GLOBAL_STATUS_LED_ERROR = 0x67,
            GLOBAL_STATUS_MAX_LED = 0x68,

            GLOBAL_STATUS_MIN_KB = 0x69,
            GLOBAL_STATUS_KB_OK = 0x6a,
            GLOBAL_STATUS_KB_NOT_FOUND = 0x6b,
            GLOBAL_STATUS_KB_DRIVER_FAIL = 0x6c,
            GLOBAL_STATUS_KB_ERROR = 0x6d,
            GLOBAL_STATUS_KB_KEY_EVENT = 0x6e,
            GLOBAL_STATUS_KB_FIFO_READING = 0x6f,
            GLOBAL_STATUS_KB_FIFO_READ_OK = 0x70,
            GLOBAL_STATUS_KB_FIFO_OVERFLOW = 0x71,
            GLOBAL_STATUS_KB_IDLE = 0x72,
            GLOBAL_STATUS_KB_CONFIGURING = 0x73,
            GLOBAL_STATUS_KB_READY = 0x74,
            GLOBAL_STATUS_KB_NOT_READY = 0x75,
            GLOBAL_STATUS_KB_INVALID_INTERRRUPT = 0x76,
            GLOBAL_STATUS_MAX_KB = 0x77,

            GLOBAL_STATUS_MIN_SWD = 0x78,
            GLOBAL_STATUS_MAX_SWD = 0x79,

            GLOBAL_STATUS_MIN_LOGGER = 0x7a,
            GLOBAL_STATUS_LOGGER_OK = 0x7b,
            GLOBAL_STATUS_LOGGER_ERROR = 0x7c,
            GLOBAL_STATUS_LOGGER_ACTIVE = 0x7d,
            GLOBAL_STATUS_LOGGER_INACTIVE = 0x7e,
            GLOBAL_STATUS_LOGGER_LEVEL_DEBUG = 0x7f,
            GLOBAL_STATUS_LOGGER_LEVEL_INFO = 0x80,
            GLOBAL_STATUS_LOGGER_LEVEL_WARN = 0x81,
            GLOBAL_STATUS_LOGGER_LEVEL_ERROR = 0x82,
            GLOBAL_STATUS_LOGGER_LEVEL_CRITICAL = 0x83,
            GLOBAL_STATUS_LOGGER_PORT_INVALID = 0x84,
            GLOBAL_STATUS_MAX_LOGGER = 0x85,

            GLOBAL_STATUS_MIN_TIMER = 0x86,
            GLOBAL_STATUS_MAX_TIMER = 0x87,

            GLOBAL_STATUS_MIN_MEMORY = 0x88,
            GLOBAL_STATUS_MEMORY_OK = 0x89,
            GLOBAL_STATUS_MEMORY_FAIL = 0x8a,
            GLOBAL_STATUS_MEMORY_FULL = 0x8b,
            GLOBAL_STATUS_MEMORY_EMPTY = 0x8c,
            GLOBAL_STATUS_MEMORY_INACCESSIBLE = 0x8d,
            GLOBAL_STATUS_MEMORY_INVALID_ADDRESS = 0x8e,
            GLOBAL_STATUS_MEMORY_PROTECTED = 0x8f,
            GLOBAL_STATUS_MEMORY_READ_OK = 0x90,
            GLOBAL_STATUS_MEMORY_WRITE_OK = 0x91,
            GLOBAL_STATUS_MEMORY_READ_FAIL = 0x92,
            GLOBAL_STATUS_MEMORY_WRITE_FAIL = 0x93,
            GLOBAL_STATUS_MEMORY_OUT_OF_RANGE = 0x94,
            GLOBAL_STATUS_MAX_MEMORY = 0x95,

            GLOBAL_STATUS_MIN_RTOS = 0x96,
            GLOBAL_STATUS_RTOS_OK = 0x97,
            GLOBAL_STATUS_RTOS_FAIL = 0x98,
            GLOBAL_STATUS_RTOS_HALTED = 0x99,
            GLOBAL_STATUS_RTOS_NOT_AVAILABLE = 0x9a,
            GLOBAL_STATUS_RTOS_MUTEX_LOCKED = 0x9b,
            GLOBAL_STATUS_RTOS_MUTEX_UNLOCKED = 0x9c,
            GLOBAL_STATUS_RTOS_MUTEX_LOCK_FAIL = 0x9d,
            GLOBAL_STATUS_RTOS_MUTEX_UNLOCK_FAIL = 0x9e,
            GLOBAL_STATUS_RTOS_QUE_OK = 0x9f,
            GLOBAL_STATUS_RTOS_QUE_CREATE_FAIL = 0xa0,
            GLOBAL_STATUS_RTOS_QUE_OVERFLOW = 0xa1,
            GLOBAL_STATUS_RTOS_QUE_EMPTY = 0xa2,
            GLOBAL_STATUS_RTOS_MAILB_OK = 0xa3,
            GLOBAL_STATUS_RTOS_MAILB_CREATE_FAIL = 0xa4,
            GLOBAL_STATUS_RTOS_MAILB_MAILB_OVERFLOW = 0xa5,
            GLOBAL_STATUS_RTOS_MAILB_EMPTY = 0xa6,
            GLOBAL_STATUS_RTOS_TASK_OK = 0xa7,
            GLOBAL_STATUS_RTOS_TASK_CREATE_FAIL = 0xa8,
            GLOBAL_STATUS_RTOS_TASK_TERMINATED = 0xa9,
            GLOBAL_STATUS_RTOS_TASK_BLOCKED_FOREVER = 0xaa,
            GLOBAL_STATUS_RTOS_TASK_ERROR = 0xab,
            GLOBAL_STATUS_MAX_RTOS = 0xac,

            GLOBAL_STATUS_MIN_FWU = 0xad,
            GLOBAL_STATUS_FWU_OK = 0xae,
            GLOBAL_STATUS_FWU_STARTED = 0xaf,
            GLOBAL_STATUS_FWU_DOWNLOADING = 0xb0,
            GLOBAL_STATUS_FWU_PENDING_DOWNLOAD = 0xb1,
            GLOBAL_STATUS_FWU_FLASHING = 0xb2,
            GLOBAL_STATUS_FWU_VALIDATING = 0xb3,
            GLOBAL_STATUS_FWU_COMPLETE = 0xb4,
            GLOBAL_STATUS_FWU_REBOOTING = 0xb5,
            GLOBAL_STATUS_FWU_INVALID_IMAGE = 0xb6,
            GLOBAL_STATUS_FWU_ERROR = 0xb7,
            GLOBAL_STATUS_FWU_INCORRECT_VERSION = 0xb8,
            GLOBAL_STATUS_MAX_FWU = 0xb9,

            GLOBAL_STATUS_MIN_AUDIO = 0xba,
            GLOBAL_STATUS_AUDIO_OK = 0xbb,
            GLOBAL_STATUS_AUDIO_AMP_FAULT_DETECTED = 0xbc,
            GLOBAL_STATUS_MAX_AUDIO = 0xbd,

            /// <summary>
            /// One above MAX_AUDIO (0xbd), so a value below GLOBAL_STATUS_MAX lies inside the
            /// declared span, which starts at GLOBAL_STATUS_MIN (0).
            /// </summary>
            GLOBAL_STATUS_MAX = 0xbe
        };

        // Bootloader command line operation
        public enum BtldrCmd
        {
            /// <summary>
            /// No member has an explicit value, so each takes its position from 0: NOP is 0, WAIT
            /// is 18, and BTLDR_CMD_MAX is 19, the number of commands before it. Inserting a member
            /// in the middle renumbers every later one.
            /// </summary>
            BTLDR_CMD_NOP,
            BTLDR_CMD_CONNECT,
            BTLDR_CMD_DISCONNECT,
            BTLDR_CMD_GET_CURR_FW_VER,
            BTLDR_CMD_GET_CURR_HW_VER,
            BTLDR_CMD_REBOOT_TO_BTLDR,
            BTLDR_CMD_REBOOT_TO_APP,
            BTLDR_CMD_EXECUTE_APP,
            BTLDR_CMD_ERASE_SECTOR,
            BTLDR_CMD_ERASE_ALL,
            BTLDR_CMD_READ_BYTE,
            BTLDR_CMD_READ_WORD,
            BTLDR_CMD_READ_BULK,
            BTLDR_CMD_READ_FILE,
            BTLDR_CMD_WRITE_BYTE,
            BTLDR_CMD_WRITE_WORD,
            BTLDR_CMD_WRITE_BULK,
            BTLDR_CMD_WRITE_FILE,
            BTLDR_CMD_WAIT,

            BTLDR_CMD_MAX,
        };

        public enum BtldrCmdDir
        {
            BTLDR_CMD_DIR_HOST_TO_TARGET,
            BTLDR_CMD_DIR_TARGET_TO_HOST,
        }


        /// <summary>
        /// Holds just two named numbers, 5 and 11. Any value between them cast to this enum is an
        /// unnamed member, so Enum.IsDefined is false for 6 to 10.
        /// </summary>
        public enum BtldrMemSectorForApp
        {
            BTLDR_MEM_SECTOR_FOR_APP_START = 5,
            BTLDR_MEM_SECTOR_FOR_APP_END = 11,
        }

        /// <summary>
        /// 0 is the only success value and 1 to 9 each name a failure, so comparing against
        /// BTLDR_STATUS_OK alone separates success from failure.
        /// </summary>
        public enum BtldrStatus
        {
            BTLDR_STATUS_OK = 0,
            BTDLR_STATUS_NOK = 1,
            BTLDR_STATUS_WRONG_DIR = 2,
            BTLDR_STATUS_ERASE_FAIL = 3,
            BTLDR_STATUS_MEMORY_SECTOR_INVALID = 4,
            BTLDR_STATUS_MEMORY_ADDRESS_INVALID = 5,
            BTLDR_STATUS_MEMORY_ACCESS_DATA_SIZE_INVALID = 6,
            BTLDR_STATUS_READ_FAIL = 7,
            BTLDR_STATUS_WRITE_FAIL = 8,
            BTLDR_STATUS_CHECKSUM_ERROR = 9,
        }


        // Platform components
        public enum DeviceComponent
        {
            /// <summary>
            /// Values are implicit from 0, and the alias below takes no new number.
            /// DEVICE_COMPONENTS therefore ends as 14 although fifteen names precede it; 14 is the
            /// count of distinct values, 0 to 13.
            /// </summary>
            COMPONENT_PAGE,
            COMPONENT_BUTTON,
            COMPONENT_SIMPLE_BUTTON,
            COMPONENT_HISTORY_BUTTON,
            COMPONENT_CALLWELL,
            COMPONENT_SIMPLE_CALLWELL,
            COMPONENT_VOLUME_GRAPHIC,
            COMPONENT_BANNER,
            /// <summary>
            /// Sharing 7 with COMPONENT_BANNER makes the next member, COMPONENT_LED, 8 rather than
            /// 9. ToString or Enum.GetName on 7 may return either name.
            /// </summary>
            COMPONENT_KEYBOARD = COMPONENT_BANNER,    // alias
            COMPONENT_LED,
            COMPONENT_COMMAND_INTERFACE,
            COMPONENT_STATUS,
            COMPONENT_REMOVE_BUTTONS,
            COMPONENT_BACKLIGHT_CONTROL,
            COMPONENT_BOOTLOADER,

            DEVICE_COMPONENTS,
        }

        /// <summary>
        /// Values 0 to 74 are exactly the keys of Colors. MAX is 75 and has no entry there, so
        /// Colors[Color.MAX] throws KeyNotFoundException. From WHITE (57) up, the trailing hex
        /// comments match the decimal numbers in Colors; for example WHITE's #FFFFFF is 16777215
        /// and ORANGE's #FFA500 is 16753920.
        /// </summary>
        public enum Color
        {
            OfflineBackgroundColor = 0,
            OfflineForegroundColor = 1,
            OfflineBorderColor = 2,
            IdleBackgroundColor = 3,
            IdleBorderColor = 4,
            GreenBackgroundColor = 5,
            GreenBorderColor = 6,
            DarkGreenBackgroundColor = 7,
            DarkGreenBorderColor = 8,
            RedBackgroundColor = 9,
            RedBorderColor = 10,
            DarkRedBackgroundColor = 11,
            DarkRedBorderColor = 12,
            DarkAmberBackgroundColor = 13,
            DarkAmberBorderColor = 14,
            DarkAmberFlashFadeColor = 15,
            AmberBackgroundColor = 16,
            AmberBorderColor = 17,
            BrownBackgroundColor = 18,
            BrownBorderColor = 19,
            GreenDividerColor = 20,
            CallWellBackgroundColor = 21,
            CallWellEnabledColor = 22,
            CallWellDisabledColor = 23,
            GlowColor = 24,
            GreenFlashFadeColor = 25,
            DarkRedFlashFadeColor = 26,
            RedFlashFadeColor = 27,
            AmberFlashFadeColor = 28,
            BrownFlashFadeColor = 29,
            NotifyRedFadeEndColor = 30,
            NotifyRedFadeMidColor = 31,
            NotifyRedColor = 32,
            DarkGreenFlashFadeColor = 33,
            BackgroundColor = 34,
            ButtonBackgroundColor = 35,
            ForegroundColor = 36,
            SelectionBackgroundColor = 37,
            RedColor = 38,
            BorderColor = 39,
            ToggledBackgroundColor = 40,
            HoverBackgroundColor = 41,
            PositiveColor = 42,
            PbxGreenColor = 43,
            NegativeColor = 44,
            WarningColor = 45,
            PbxRedColor = 46,
            GrayColor = 47,
            DeepToggledBackgroundColor = 48,
            BlackColor = 49,
            InactiveColor = 50,
            BannerSuccess = 51,
            BannerWarning = 52,
            BannerError = 53,
            BannerSuccessHalo = 54,
            BannerWarningHalo = 55,
            BannerErrorHalo = 56,
            WHITE = 57,                 /* #FFFFFF */
            SILVER = 58,                /* #C0C0C0 */
            GRAY = 59,                  /* #808080 */
            BLACK = 60,                 /* #000000 */
            RED = 61,                   /* #FF0000 */
            MAROON = 62,                /* #800000 */
            YELLOW = 63,                /* #FFFF00 */
            OLIVE = 64,                 /* #808000 */
            LIME = 65,                  /* #00FF00 */
            GREEN = 66,                 /* #008000 */
            CYAN = 67,                  /* #00FFFF */
            AQUA = 68,                  /* #00FFFF */
            TEAL = 69,                  /* #008080 */
            BLUE = 70,                  /* #0000FF */
            NAVY = 71,                  /* #000080 */
            MAGENTA = 72,               /* #FF00FF */
            PURPLE = 73,                /* #800080 */
            ORANGE = 74,                /* #FFA500 */
            MAX
        };


        /// <summary>
        /// Explicit values run 0 to 55 without gaps, with None as 0, so any number above 55 is not
        /// a named icon.
        /// </summary>
        public enum Icon
        {
            None = 0,
            NewGroup_WHITE_SMALL = 1,
            NewGroup_BLUE_SMALL = 2,
            Hoot_WHITE_SMALL = 3,
            Hoot_WHITE_SMALL_MUTE = 4,
            Hoot_BLUE_SMALL = 5,
            Hoot_BLUE_SMALL_MUTE = 6,
            Intercom_WHITE_SMALL = 7,
            Intercom_WHITE_SMALL_MUTE = 8,
            Intercom_BLUE_SMALL = 9,
            Intercom_BLUE_SMALL_MUTE = 10,
            Handset_WHITE_SMALL = 11,
            Handset_WHITE_SMALL_MUTE = 12,
            Handset_BLUE_SMALL = 13,
            Handset_BLUE_SMALL_MUTE = 14,
            Cancel_WHITE_SMALL = 15,
            Star_WHITE_SMALL = 16,
            Star_BLUE_SMALL = 17,
            Locked_WHITE_SMALL = 18,
            Locked_BLUE_SMALL = 19,
            Bell_WHITE_SMALL = 20,
            Bell_WHITE_SMALL_MUTE = 21,
            Bell_BLUE_SMALL = 22,
            Bell_BLUE_SMALL_MUTE = 23,
            Speaker_WHITE_SMALL = 24,
            Speaker_WHITE_SMALL_MUTE = 25,
            Speaker_BLUE_SMALL = 26,
            Speaker_BLUE_SMALL_MUTE = 27,
            SoloOn_WHITE_SMALL = 28,
            SoloOff_BLUE_SMALL = 29,
            SpeechBubble_WHITE_SMALL = 30,
            SpeechBubble_BLUE_SMALL = 31,
            Dialpad_WHITE_SMALL = 32,
            Dialpad_WHITE_SMALL_MUTE = 33,
            Dialpad_BLUE_SMALL = 34,
            Dialpad_BLUE_SMALL_MUTE = 35,
            SpeakerBroadcast_WHITE_SMALL = 36,
            SpeakerBroadcast_WHITE_SMALL_MUTE = 37,
            SpeakerBroadcast_BLUE_SMALL = 38,
            SpeakerBroadcast_BLUE_SMALL_MUTE = 39,
            ChevronLeftLight_WHITE_LARGE = 40,
            SpeakerOff_WHITE_LARGE = 41,
            SpeakerOn_WHITE_LARGE = 42,
            Close_WHITE_LARGE = 43,
            ChevronRightLight_WHITE_LARGE = 44,
            Microphone3Mute_WHITE_LARGE = 45,
            Microphone3_WHITE_LARGE = 46,
            Unlocked1_WHITE_LARGE = 47,
            Locked_WHITE_LARGE = 48,
            Speaker_WHITE_LARGE = 49,
            SpeakerUnmuted_WHITE_LARGE = 50,
            Divert_RED_SMALL = 51,
            Voicemail_WHITE_SMALL = 52,
            BannerSuccess_SMALL = 53,
            BannerWarning_SMALL = 54,
            BannerError_SMALL = 55
        }

        /// <summary>
        /// Ordered 0 to 3, so comparing members ranks them; Intensities gives each its numeric
        /// value.
        /// </summary>
        public enum Intensity
        {
            None = 0,         //  Off
            Low = 1,
            Medium = 2,
            High = 3
        }

        /// <summary>
        /// Maps every Color except MAX to a number written in decimal, with red in bits 16 to 23,
        /// green in 8 to 15 and blue in 0 to 7; for example RED is 16711680, which is 0xFF0000.
        /// NotifyRedFadeMidColor, BackgroundColor and ButtonBackgroundColor exceed 0xFFFFFF and so
        /// carry a nonzero top byte. The static constructor reads that byte as alpha and drops it
        /// from the brush, but it stays in the Brushes key. Several colours share a number, such as
        /// ForegroundColor and WHITE, and so share one brush.
        /// </summary>
        public static Dictionary<Color, uint> Colors = new Dictionary<Color, uint>()
        {
            {Color.OfflineBackgroundColor, 790808},
            {Color.OfflineForegroundColor, 2243675},
            {Color.OfflineBorderColor, 1845052},
            {Color.IdleBackgroundColor, 1845052},
            {Color.IdleBorderColor, 1845052},
            {Color.GreenBackgroundColor, 627022},
            {Color.GreenBorderColor, 1879397},
            {Color.DarkGreenBackgroundColor, 16930},
            {Color.DarkGreenBorderColor, 23599},
            {Color.RedBackgroundColor, 15744565},
            {Color.RedBorderColor, 16735581},
            {Color.DarkRedBackgroundColor, 10496042},
            {Color.DarkRedBorderColor, 13450300},
            {Color.DarkAmberBackgroundColor, 9126656},
            {Color.DarkAmberBorderColor, 12409344},
            {Color.DarkAmberFlashFadeColor, 12871184},
            {Color.AmberBackgroundColor, 15110669},
            {Color.AmberBorderColor, 16765786},
            {Color.BrownBackgroundColor, 7950867},
            {Color.BrownBorderColor, 9593367},
            {Color.GreenDividerColor, 419383},
            {Color.CallWellBackgroundColor, 395019},
            {Color.CallWellEnabledColor, 2771568},
            {Color.CallWellDisabledColor, 1845052},
            {Color.GlowColor, 65280},
            {Color.GreenFlashFadeColor, 1769242},
            {Color.DarkRedFlashFadeColor, 15160918},
            {Color.RedFlashFadeColor, 16734287},
            {Color.AmberFlashFadeColor, 16755750},
            {Color.BrownFlashFadeColor, 9661485},
            {Color.NotifyRedFadeEndColor, 16711680},
            {Color.NotifyRedFadeMidColor,872349696},
            {Color.NotifyRedColor, 16711680},
            {Color.DarkGreenFlashFadeColor, 1727548},
            {Color.BackgroundColor, 4278980888},
            {Color.ButtonBackgroundColor, 4280035132},
            {Color.ForegroundColor, 16777215},
            {Color.SelectionBackgroundColor, 2570068},
            {Color.RedColor, 15865666},
            {Color.BorderColor, 4682944},
            {Color.ToggledBackgroundColor, 4682944},
            {Color.HoverBackgroundColor, 2241882},
            {Color.PositiveColor, 5101669},
            {Color.PbxGreenColor, 5538357},
            {Color.NegativeColor, 15865666},
            {Color.WarningColor, 9340955},
            {Color.PbxRedColor, 12582912},
            {Color.GrayColor, 7435384},
            {Color.DeepToggledBackgroundColor, 1383982},
            {Color.BlackColor, 0},
            {Color.InactiveColor, 4737873},
            {Color.BannerSuccess, 5036388},
            {Color.BannerWarning, 16756992},
            {Color.BannerError,15865666},
            {Color.BannerSuccessHalo, 3045185},
            {Color.BannerWarningHalo, 8872719},
            {Color.BannerErrorHalo, 8459779},

            {Color.WHITE, 16777215},
            {Color.SILVER, 12632256},
            {Color.GRAY, 8421504},
            {Color.BLACK, 0},
            {Color.RED, 16711680},
            {Color.MAROON, 8388608},
            {Color.YELLOW, 16776960},
            {Color.OLIVE, 8421376},
            {Color.LIME, 65280},
            {Color.GREEN, 32768},
            {Color.CYAN, 65535},
            {Color.AQUA,65535 },
            {Color.TEAL, 32896},
            {Color.BLUE, 255},
            {Color.NAVY, 128},
            {Color.MAGENTA, 16711935},
            {Color.PURPLE, 8388736},
            {Color.ORANGE, 16753920}
        };

        /// <summary>
        /// Within this class only the static constructor fills it, with one frozen brush per
        /// distinct Colors number, keyed by that number cast to int. To find a Color's brush, go
        /// through Colors first, as Brushes[(int)Colors[Color.WHITE]]. Numbers above int.MaxValue
        /// become negative keys, so lookups must cast the same way.
        /// </summary>
        public static Dictionary<int, SolidColorBrush> Brushes = new Dictionary<int, SolidColorBrush>();


        /// <summary>
        /// Each value is a step count times 16777216 (the count shifted left 24 bits). Low
        /// 117440512 is 7 × 16777216, Medium 268435456 is 16 × 16777216 and High 520093696 is 31 ×
        /// 16777216, which are entries 7, 16 and 31 of LedIntensityValues.
        /// </summary>
        public static Dictionary<Intensity, uint> Intensities = new Dictionary<Intensity, uint>()
        {
            { Intensity.None, 0 },
            { Intensity.Low, 117440512 },
            { Intensity.Medium, 268435456 },
            { Intensity.High, 520093696 }
        };

        /// <summary>
        /// Thirty-two steps, with entry i equal to i × 16777216 (i &lt;&lt; 24), running from 0 up
        /// to 31 &lt;&lt; 24 = 520093696. readonly fixes only the array reference; its elements can
        /// still be overwritten.
        /// </summary>
        public static readonly int[] LedIntensityValues = new[]{ 0, 16777216, 33554432, 50331648, 67108864, 83886080, 100663296, 117440512, 134217728, 150994944, 167772160, 184549376, 201326592,
                                                                218103808, 234881024, 251658240, 268435456, 285212672, 301989888, 318767104, 335544320, 352321536,369098752,
                                                                385875968, 402653184, 419430400, 436207616, 452984832, 469762048, 486539264, 503316480, 520093696 };

        /// <summary>
        /// Keys 0 to 11 are the Dialpad indices used in CloudHubButtons, in layout order rather
        /// than digit order: 9 is "*", 10 is "0" and 11 is "#". Keys are uint, so an int index must
        /// be cast before lookup.
        /// </summary>
        public static Dictionary<uint, string> CloudHubDialPadIndexCharacterMap = new Dictionary<uint, string>()
        {
            {0, "1"},
            {1, "2"},
            {2, "3"},
            {3, "4"},
            {4, "5"},
            {5, "6"},
            {6, "7"},
            {7, "8"},
            {8, "9"},
            {9, "*"},
            {10, "0"},
            {11, "#"},
        };

        /// <summary>
        /// Runs once, after every static field initializer and before the first use of any static
        /// field or method of the class. If it throws, every later use of the class fails with
        /// TypeInitializationException.
        /// </summary>
        static CloudHubSettings()
        {
            // Order doesn't matter, because entries with the same number produce equal brushes and
            // the final assignment overwrites rather than throws.
            foreach (KeyValuePair<CloudHubSettings.Color, uint> color in Colors)
            {
                // In the default unchecked context, the cast reinterprets the uint's bits, so
                // numbers above int.MaxValue become negative. FromArgb(int) reads alpha from the
                // top byte and R, G, B from the three bytes below it; for example 16777215 gives
                // alpha 0 and R, G, B all 255.
                System.Drawing.Color drawingColor = System.Drawing.Color.FromArgb((int)color.Value);

                // FromRgb builds an opaque colour from the three channels alone, so the alpha read
                // above is discarded. A stored 0, as for BLACK, therefore still paints solid black
                // rather than transparent.
                SolidColorBrush brush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(drawingColor.R, drawingColor.G, drawingColor.B));
                // Freezing makes the brush read-only, which lets WPF use it from threads other
                // than the one that created it. Setting a property on it afterwards throws
                // InvalidOperationException.
                brush.Freeze();

                // The indexer adds or replaces, so a number shared by several colours (1845052 is
                // used by four) keeps the last brush built; Add would throw on the second one.
                Brushes[(int)color.Value] = brush;
            }
        }

        static void ConvertColors()
        {
        }

        /// <summary>
        /// This conversion is useful for parsing and/or converting RX packet data.
        /// This data structure type is used, so the individual enum members can be exchanged seamlessly.
        /// </summary>
        public static RegistrationCommandCodesLcd? GetRegistrationCommandCodesForLcd(this CloudHubSettings.RegistrationCommandCodes cmdc)
        {
            // from (parent) type ... to (child) type
            if (Enum.IsDefined(typeof(CloudHubSettings.RegistrationCommandCodesLcd), (int)cmdc) == true)
            {
                // The match is by number only, so ResetCodecLhs (4) comes back as
                // P2_SET_BACKLIGHT_FULL and KeepAlive (59) as P2_KEEP_ALIVE.
                return (CloudHubSettings.RegistrationCommandCodesLcd)cmdc;
            }
            else
            {
                // Null for every number the LCD enum lacks, such as MicLedOn (46) or UsbHub1Reset
                // (64), so callers must check HasValue before using the result.
                return null;
            }
        }

        /// <summary>
        /// The reverse cast never fails and never returns null: every LCD value lands in
        /// RegistrationCommandCodes by number, and P2_WDT_SERVICE_DISABLE (70) becomes a value with
        /// no name there. The two methods share a name and differ only in the enum they extend, so
        /// the receiver's type picks the overload.
        /// </summary>
        public static RegistrationCommandCodes GetRegistrationCommandCodesForLcd(this RegistrationCommandCodesLcd cmdc)
        {
            // from (child) type ... to (parent) type
            return (RegistrationCommandCodes)cmdc;
        }

        /// <summary>
        /// Returns RegistrationCommandCodes.MicLedOn (46) on every read; it has no setter and no
        /// state.
        /// </summary>
        public static RegistrationCommandCodes MicOnLed
        {
            get { return RegistrationCommandCodes.MicLedOn; }
        }
    }
}
