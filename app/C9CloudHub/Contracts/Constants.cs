namespace C9CloudHub.Contracts
{
    /// <summary>
    /// Limits and bit layouts shared by packet builders. Changing a value alters the bytes sent to
    /// the hardware.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Every virtual data size below is smaller than this, with Banner the largest at 120.
        /// </summary>
        public const int PACKET_SIZE = 128;


        #region VIRTUAL DATA SIZES
        /// <summary>
        /// Payload byte counts per packet kind. These must stay in step with the field widths each
        /// ToBytes emits.
        /// </summary>
        public const int PageBytesSize = 111;
        public const int ButtonBytesSize = 86;
        public const int HistoryButtonBytesSize = 103;
        public const int RemoveRowBytesSize = 3;
        public const int ButtonSimpleBytesSize = 39;
        public const int ButtonRemoveByteSize = 3;
        public const int ContextBytesSize = 42;
        public const int CallwellBytesSize = 72;
        public const int CallwellSimpleBytesSize = 61;
        /// <summary>
        /// Equals 6 header bytes, plus VOLUME_LABEL_MAX_CHARS (36), plus VOLUME_INFO_MAX_CHARS
        /// (25), plus 1 level byte, plus two 4-byte colours.
        /// </summary>
        public const int VolumeBytesSize = 76;
        public const int LedBytesSize = 81;
        public const int RegistrationBytesSize = 62;
        public const int BannerBytesSize = 120;
        #endregion


        /// <summary>
        /// Pages max
        /// </summary>
        public const int PAGES_MAX = 5;

        /// <summary>
        /// Maximum number of chars for the page title
        /// </summary>
        public const int PAGE_TITLE_MAX_CHARS = 20;

        /// <summary>
        /// Maximum number of chars for page info
        /// </summary>
        public const int PAGE_INFO_MAX_CHARS = 4;

        /// <summary>
        /// Max number of characters for a button label
        /// </summary>
        public const int BUTTON_LABEL_MAX_CHARS = 18;

        /// <summary>
        /// Max number of characters for a button details
        /// </summary>
        public const int BUTTON_DETAILS_MAX_CHARS = 25;

        /// <summary>
        /// Number max of icons can shown on left side button
        /// </summary>
        public const int BUTTON_LEFT_MAX_ICONS = 1;

        /// <summary>
        /// Max number of characters for left button info
        /// </summary>
        public const int BUTTON_LEFT_INFO_MAX_CHARS = 4;

        /// <summary>
        /// Number max of icons can shown on right side button
        /// </summary>
        public const int BUTTON_RIGHT_MAX_ICONS = 2;

        /// <summary>
        /// Max number of characters for right button info
        /// </summary>
        public const int BUTTON_RIGHT_INFO_MAX_CHARS = 10;

        /// <summary>
        /// Max number of characters for history time
        /// </summary>
        public const int HISTORY_TIME_MAX_CHARS = 20;

        /// <summary>
        /// Max number of characters for history row type
        /// </summary>
        public const int HISTORY_TYPE_MAX_CHARS = 10;

        /// <summary>
        /// Max number of characters for history row duration
        /// </summary>
        public const int HISTORY_DURATION_MAX_CHARS = 10;

        /// <summary>
        /// Max number of characters for volume line label
        /// </summary>
        public const int VOLUME_LABEL_MAX_CHARS = 36;

        /// <summary>
        /// Max number of characters for extension volume line information
        /// </summary>
        public const int VOLUME_INFO_MAX_CHARS = 25;

        /// <summary>
        /// Max number of characters for extension button label
        /// </summary>
        public const int CONTEXT_LABEL_MAX_CHARS = 12;

        /// <summary>
        /// Max number of characters for extension callwell label
        /// </summary>
        public const int CALLWELL_SIMPLE_LABEL_MAX_CHARS = 50;

        /// <summary>
        /// Max number of characters for extension callwell label
        /// </summary>
        public const int CALLWELL_LABEL_MAX_CHARS = 15;

        /// <summary>
        /// Max number of characters for callwell first info
        /// </summary>
        public const int CALLWELL_INFO1_MAX_CHARS = 20;

        /// <summary>
        /// Max number of characters for callwell second info
        /// </summary>
        public const int CALLWELL_INFO2_MAX_CHARS = 12;

        /// <summary>
        /// Max number of characters for callwell third info
        /// </summary>
        public const int CALLWELL_INFO3_MAX_CHARS = 12;

        /// <summary>
        /// Max number of characters for badge
        /// </summary>
        public const int BADGE_MAX_CHARS = 4;

        /// <summary>
        /// Max number of characters for banner info
        /// </summary>
        public const int BANNER_INFO_MAX_CHARS = 100;

        /// <summary>
        /// Brightness minimum intensity
        /// </summary>
        public const int LED_DUTY_CYCLE_MIN = 0;

        /// <summary>
        /// Brightness maximum intensity
        /// </summary>
        public const uint LED_DUTY_CYCLE_MAX = 0xFFFFFFFF;

        /// <summary>
        /// LED Blink rate (off), return LED_DUTY_CYCLE_MAX to turn off between 0 and 15
        /// </summary>
        public const int LED_BLINK_RATE_OFF = 0x0;

        /// <summary>
        /// LED Blink maximum rate between 0 and 15 the higher is faster
        /// </summary>
        public const int LED_BLINK_RATE_MAX = 0xF;

        //registration interface
        public const int REGIF_MAX_SIZE_DATA_IN_PKT = 60; //reg. data len in I2C frame 
        /// <summary>
        /// The register address is 7 bits, and bit 7 selects the direction. OR an address with READ
        /// to set the bit, and AND it with WRITE (0x7F) to clear it.
        /// </summary>
        public const int REGIF_RW_BIT_MASK = 0x80; //MSB of Reg. Address indicates R/W 
        /// <summary>
        /// For example, 0x7E | 0x80 gives 0xFE for a status read, and 0x7E &amp; 0x7F stays 0x7E
        /// for a write.
        /// </summary>
        public const int REGIF_RW_BIT_READ = 0x80;
        public const int REGIF_RW_BIT_WRITE = 0x7F;

        //address of status register
        public const int REGIF_REG_STATUS_ADDRESS = 0x7E;

        //address of page selector register 
        public const int REGIF_REG_PAGE_ADDRESS = 0x7f;

        //internal speaker registration commands
        public const int REGIF_INTERNAL_SPEAKER_FAULTED = 0xBC;

        //IO
        public const int COMPONENT_MASK = 0xf;

        //LCD CPU
        public const int COMMIT_BIT = 0x80;
        /// <summary>
        /// In an LCD control byte, bit 7 is the commit bit and bits 4 to 6 hold the fragment: (b
        /// &gt;&gt; 4) &amp; 0x7. For example, 0xA3 has commit set and fragment 2.
        /// </summary>
        public const int FRAGMENT_SHIFT = 4;
        public const int FRAGMENT_MASK = 0x7;

        // bootloader interface
        public const int MAX_SIZE_BOOTLOADER_PACKET_DATA = 60;
        /// <summary>
        /// Smaller than MAX_SIZE_BOOTLOADER_PACKET_DATA by 8 bytes, which are left for the
        /// bulk-access fields inside the same 60-byte payload.
        /// </summary>
        public const int MAX_SIZE_BOOTLOADER_MEM_BULK_ACCESS_DATA = 52;
    }
}
