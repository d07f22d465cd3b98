/*
 * Groups one line's read-write settings: volumes as ints, cadence and ringtone as strings, and
 * flags for priority, hold recall, toasts and floating.
 */
namespace DrameNix.Common.Components.Extension
{
    public interface ILineAttributes
    {
        int Volume { get; set; }
        int RingVolume { get; set; }
        string RingCadence { get; set; }
        string Ringtone { get; set; }
        bool Priority { get; set; }
        bool IHoldRecallEnabled { get; set; }
        bool UHoldRecallEnabled { get; set; }
        bool ToastMessageEnabled { get; set; }
        bool ButtonBoardFloatEnabled { get; set; }
    }
}
