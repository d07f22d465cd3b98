/*
 * Per-line settings: volume, ring volume, cadence and ringtone strings, priority, two hold-recall
 * switches, and toast and button-board float toggles.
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
