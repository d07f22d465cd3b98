/*
 * How an incoming call is received. Each member carries a Description text, such as Auto-Speaker
 * for AutoSpeaker, and the enum is paired with a type converter.
 */
namespace DrameNix.Common.DialPadState.Models {
    using MineTra.Contracts;
    using System.ComponentModel;

    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ReceiveCallMode {
        [Description("Ringing")]
        Ring,
        [Description("Auto-Speaker")]
        AutoSpeaker,
        [Description("Auto-Answer")]
        AutoAnswer
    }
}
