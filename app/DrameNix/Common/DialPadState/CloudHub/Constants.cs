using System;

namespace DrameNix.Common.DialPadState.CloudHub
{
    /// <summary>
    /// Firmware install steps in order: the IO board first, then LCD1, then LCD2, each going
    /// bootloader, sectors, install, reboot; it ends in Finished or Failed.
    /// </summary>
    public enum BootloaderInstallProgress
    {
        Start,
        BootloaderModeIO,
        MemorySectorsIO,
        InstallFirmwareIO,
        RebootToAppIO,
        BootloaderModeLCD1,
        MemorySectorsLCD1,
        InstallFirmwareLCD1,
        RebootToAppLCD1,
        BootloaderModeLCD2,
        MemorySectorsLCD2,
        InstallFirmwareLCD2,
        RebootToAppLCD2,
        Finished,
        Failed
    }

    /// <summary>
    /// Kinds of physical button, used by PressButton with an index.
    /// </summary>
    public enum ButtonType
    {
        Button,
        Context,
        Group,
        Dialpad,
        Settings,
        VolumeDown,
        VolumeUp,
        Handset,
        Hold,
        Release
    }

    /// <summary>
    /// Flags that can be combined, for example RefreshUi | RefreshTimer = 5; NoRefresh is 0, so
    /// test with HasFlag or a mask, not equality.
    /// </summary>
    [Flags]
    public enum CloudHubCallWellSyncResult
    {
        NoRefresh = 0,
        RefreshUi = 1,
        RefreshNavigators = 2,
        RefreshTimer = 4
    }

    /// <summary>
    /// Whether the connected hub's firmware version matched what was expected.
    /// </summary>
    public enum CloudHubDeviceConnectMode
    {
        VersionMatchedDevice,
        VersionMismatchedDevice
    }

    public enum CloudHubMode
    {
        Activity,
        ActivityAdjustVolume,
        ActivityGoToPageMode,
        RecordingOnDemandMode,
        Silence,
        Firmware,
        History
    }

    /// <summary>
    /// The numbers in the trailing comments follow declaration order, so inserting a member shifts
    /// every later value.
    /// </summary>
    public enum ConnectionStateKey
    {
        Offline, // 0
        Idle, //1
        AllBusy, // 2
        Busy, // 3
        IBusy, // 4
        IHold,  // 5
        Ring, // 6
        Rung, // 7
        UBusy, // 8
        UHold,  // 9
        XHold,  // 10
        Highlighted // 11
    }

    public static class Constants
    {
        // packet size
        public const int PACKET_SIZE = 128;
        // below are the constant values for the HID packets
        // make sure these values cannot exceed the max packet size

        public const int PageBytesSize = 111;
        /// <summary>
        /// Every packet byte size here must stay at or below PACKET_SIZE of 128; the largest is
        /// BannerBytesSize at 120.
        /// </summary>
        public const int ButtonBytesSize = 86;

        public const int HistoryButtonBytesSize = 103;

        public const int RemoveRowBytesSize = 3;
        public const int ButtonSimpleBytesSize = 39;
        public const int ButtonRemoveByteSize = 3;

        public const int ContextBytesSize = 42;
        public const int CallwellBytesSize = 72;
        public const int CallwellSimpleBytesSize = 61;

        public const int VolumeBytesSize = 76;

        public const int LedBytesSize = 81;

        public const int RegistrationBytesSize = 62;
        /// <summary>
        /// 120 bytes leaves 8 spare in a 128-byte packet.
        /// </summary>
        public const int BannerBytesSize = 120;

        // page params
        public const int PAGES_MAX = 5; // main display up to 5 pages
        /// <summary>
        /// At most 20 title characters fit in the page packet.
        /// </summary>
        public const int PAGE_TITLE_MAX_CHARS = 20; // page title up to 20 chars
        public const int PAGE_INFO_MAX_CHARS = 4; // page info up to 4 chars

        // any button params
        public const int BUTTON_LEFT_MAX_ICONS = 1;
        /// <summary>
        /// Character limits below are upper bounds for text placed on the device display.
        /// </summary>
        public const int BUTTON_LEFT_INFO_MAX_CHARS = 4; // button info up to 4 chars (on the left)

        public const int BUTTON_LABEL_MAX_CHARS = 18; // button label up to 18 chars
        public const int BUTTON_DETAILS_MAX_CHARS = 25; // button details up to 25 chars

        public const int BUTTON_RIGHT_MAX_ICONS = 2;
        public const int BUTTON_RIGHT_INFO_MAX_CHARS = 10; // button info up to 10 chars (on the right)

        public const int HISTORY_TIME_MAX_CHARS = 20;
        public const int HISTORY_TYPE_MAX_CHARS = 10;
        public const int HISTORY_DURATION_MAX_CHARS = 10;

        // volume button params
        public const int VOLUME_LABEL_MAX_CHARS = 36;// volume button label up to 36 chars
        public const int VOLUME_INFO_MAX_CHARS = 25;// volume button info up to 25 chars

        // context button params
        public const int CONTEXT_LABEL_MAX_CHARS = 12; // context label up to 12 chars

        //callwell params
        public const int CALLWELL_SIMPLE_LABEL_MAX_CHARS = 50; // callwell label up to 50 chars
        /// <summary>
        /// The simple callwell allows 50 characters, but the full callwell label allows only 15.
        /// </summary>
        public const int CALLWELL_LABEL_MAX_CHARS = 15; // callwell label up to 15 chars
        public const int CALLWELL_INFO1_MAX_CHARS = 20; // callwell Info1 up to 20 chars
        public const int CALLWELL_INFO2_MAX_CHARS = 12; // callwell Info2 up to 12 chars
        public const int CALLWELL_INFO3_MAX_CHARS = 12; // callwell Info3 up to 12 chars

        /// <summary>
        /// Badges hold at most 4 characters.
        /// </summary>
        public const int BADGE_MAX_CHARS = 4; // badges label up to 4 chars

        // banner params
        public const int BANNER_INFO_MAX_CHARS = 100; // banner info up to 100 chars

        // bezel leds params
        public const int LED_DUTY_CYCLE_MIN = 0;
        /// <summary>
        /// Full 32-bit range; declared uint because 0xffffffff does not fit in an int.
        /// </summary>
        public const uint LED_DUTY_CYCLE_MAX = 0xffffffff;
        public const int LED_BLINK_RATE_OFF = 0;
        /// <summary>
        /// Blink rate runs from 0, which is off, up to 15.
        /// </summary>
        public const int LED_BLINK_RATE_MAX = 15;

        // register interface parameters
        public const int REGIF_MAX_SIZE_DATA_IN_PKT = 60;
        /// <summary>
        /// Bit 7 of the register byte chooses read or write: OR with 128 to read, AND with 127 to
        /// clear the bit for a write.
        /// </summary>
        public const int REGIF_RW_BIT_MASK = 128;
        public const int REGIF_RW_BIT_READ = 128;
        public const int REGIF_RW_BIT_WRITE = 127;
        public const int REGIF_REG_STATUS_ADDRESS = 126;
        /// <summary>
        /// Registers 126 and 127 are status and page, so normal registers lie below 126.
        /// </summary>
        public const int REGIF_REG_PAGE_ADDRESS = 127;
        public const int REGIF_INTERNAL_SPEAKER_FAULTED = 188;

        /// <summary>
        /// Low 4 bits carry the component and bit 7 commits; the fragment number is read as (b
        /// &gt;&gt; 4) &amp; 7, so for 0xA3 the fragment is 2 and the component is 3.
        /// </summary>
        public const int COMPONENT_MASK = 0b00001111;
        public const int COMMIT_BIT = 0b10000000;
        public const int FRAGMENT_SHIFT = 4;
        public const int FRAGMENT_MASK = 0b00000111;

        /// <summary>
        /// A bulk memory access carries 52 data bytes, 8 fewer than the 60-byte bootloader payload.
        /// </summary>
        public const int MAX_SIZE_BOOTLOADER_PACKET_DATA = 60;
        public const int MAX_SIZE_BOOTLOADER_MEM_BULK_ACCESS_DATA = 52;
    }

    /// <summary>
    /// Firmware UI status; the LCD and CPU installing states split up Installing.
    /// </summary>
    public enum FirmwareStatus
    {
        None,
        Connecting,
        Checking,
        PreInstall,
        Installing,
        InstallingLcd1,
        InstallingLcd2,
        InstallingCpu,
        ResetRequired,
        Installed,
        Complete,
        Failure,
        CriticalFailure
    }

    /// <summary>
    /// Reports whether a float button was added, removed or left unchanged.
    /// </summary>
    public enum FloatButtonChangeMode
    {
        None,
        Added,
        Removed
    }
}
