/*
 * Holds two unsigned words, Previous and Current.
 */
namespace C9ButtonBoard.Contracts.Services.Usb
{
    public class ButtonMapAccumulator
    {
        public uint Previous { get; set; }

        public uint Current { get; set; }
    }
}
