// Stands in for the LED slots of the USB button board that the on-screen board mirrors.
namespace C9ButtonBoard.Contracts.USB
{
    public static class LEDS_t
    {
        public const byte led_auxLeft_handset = UsbConstants.LEFT_HANDSET_LED_INDEX;
        public const byte led_auxRight_handset = UsbConstants.RIGHT_HANDSET_LED_INDEX;
        public const byte led_auxMicrophone = UsbConstants.DEFAULT_SPEAKER_LED_INDEX;
        public const byte led_indicator = UsbConstants.STATUS_LED_INDEX;
    }
}
