/*
 * Holds one ticker entry. The text, index and one-shot flag are fixed at construction, and two
 * settable flags start as not fully out and in the first phase.
 */
namespace QuabeVia.Components.ButtonBoard.UsbNew
{
    public class Ticker
    {
        public Ticker(string text, int index, bool oneShot)
        {
            Text = text;
            Index = index;
            IsOneShot = oneShot;

            IsFullyOut = false;
            IsFirstPhase = true;
        }

        public string Text { get; }
        public int Index { get; }
        public bool IsFullyOut { get; set; }
        public bool IsFirstPhase { get; set; }
        public bool IsOneShot { get; }
    }
}
