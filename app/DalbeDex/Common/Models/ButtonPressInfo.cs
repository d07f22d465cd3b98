/*
 * Pairs a timestamp value with an index for one button press.
 */
namespace DalbeDex.Common.Models
{
    public class ButtonPressInfo
    {
        public long TS { get; set; }
        public int Index { get; set; }
    }
}
