/*
 * The modes for handling an incoming call. Each member carries its display text in a Description
 * attribute, and the enum is tied to EnumDescriptionTypeConverter.
 */
using MineTra.Contracts;
using System.ComponentModel;

namespace DrameNix.Common.DialPadState.Models
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ReceiveCallMode
    {
        [Description("Ringing")]
        Ring,
        [Description("Auto-Speaker")]
        AutoSpeaker,
        [Description("Auto-Answer")]
        AutoAnswer
    }
}
