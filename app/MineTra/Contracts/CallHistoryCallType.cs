/*
 * Lists the call types that a call history filter offers, with All at zero as the unfiltered
 * choice.
 */
using System.ComponentModel;
namespace MineTra.Contracts
{
    /// <summary>
    /// The converter shows each Description as the display text; Intercom and Hoot have none.
    /// </summary>
    [TypeConverter(typeof (EnumDescriptionTypeConverter))]
    public enum CallHistoryCallType
    {
        [Description("All Call Types")] All = 0,
        [Description("Shout Down")] ShoutDown,
        [Description("Ring Down")] RingDown,
        Intercom,
        [Description("Click to Call")] Pbx,
        [Description("Dynamic Intercom")] DIntercom,
        Hoot,
        [Description("Cloud Dial Tone")] CloudDialTone,
    };
}
