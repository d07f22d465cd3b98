
/*
 * Turns a SyncResult into the user-facing message that describes how audio devices were assigned
 * after a sync. The whole class is one static lookup with no state. It is driven by a switch, so
 * results that are not listed produce an empty string.
 */
namespace QuabeVia.Components.Settings.AudioWizardNew
{
    public class NotificationMessage
    {
        /// <summary>
        /// Each listed result sets the message once and breaks, so the first matching case is the
        /// only one applied.
        /// </summary>
        public static string Get(DrameNix.Common.Components.Audio.SyncResult syncResult)
        {
            string message = string.Empty;
            switch (syncResult)
            {
                case DrameNix.Common.Components.Audio.SyncResult.MicInputDefaultOutputDefault:
                    message = "Your Microphone device's input and output are set to the system's default";
                    break;
                case DrameNix.Common.Components.Audio.SyncResult.DefaultDevices:
                    message = "Your audio device's are set to the CloudHub devices";
                    break;
                case DrameNix.Common.Components.Audio.SyncResult.MicInputDefault:
                    message = "Your Microphone device's input is set to the system's default";
                    break;
                case DrameNix.Common.Components.Audio.SyncResult.MicOutputDefault:
                    message = "Your Microphone device's output is set to the system's default";
                    break;
                case DrameNix.Common.Components.Audio.SyncResult.NotAvailable:
                    message = "No audio devices available";
                    break;
                case DrameNix.Common.Components.Audio.SyncResult.MicInputNotAvailable:
                    message = "Your Microphone device's input is not available";
                    break;
                case DrameNix.Common.Components.Audio.SyncResult.MicOutputNotAvailable:
                    message = "Your Microphone device's output is not available";
                    break;
                case DrameNix.Common.Components.Audio.SyncResult.MicInputDecoder:
                    message = "Your Microphone device's input is set to the CloudHub";
                    break;
                case DrameNix.Common.Components.Audio.SyncResult.MicOutputDecoder:
                    message = "Your Microphone device's output is set to the CloudHub";
                    break;
                // These three results share one message through case fall-through.
                case DrameNix.Common.Components.Audio.SyncResult.MicInputOutputDefault:
                case DrameNix.Common.Components.Audio.SyncResult.MicInputOutputDecoder:
                case DrameNix.Common.Components.Audio.SyncResult.MicOutputInputDefault:
                    message = "Your Microphone device's were automatically set. To manage and set your audio settings, ";
                    break;                
                // Results not listed above leave the message as string.Empty, and that is what Get
                // returns for them.
                default:
                    break;
            }

            return message;
        }
    }
}
