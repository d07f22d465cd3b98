/*
 * Holds a previous and current uint value, each set independently.
 */
namespace QuabeVia.Components.ButtonBoard.Usb
{
    public class ButtonMapAccumulator
    {
        public uint Previous { get; set; }
        public uint Current { get; set; }
    }
}
