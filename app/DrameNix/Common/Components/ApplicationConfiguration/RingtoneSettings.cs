/*
 * Holds the name of the chosen ringtone as a plain string.
 */
namespace DrameNix.Common.Components.ApplicationConfiguration
{
    public class RingtoneSettings
    {
        public string ChosenRingtone { get; set; }
    }
}
