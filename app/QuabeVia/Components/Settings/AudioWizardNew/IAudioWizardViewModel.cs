/*
 * Audio settings contract made only of commands: restart media (the one settable command), speaker
 * and notification test playback, the Windows native panel, and profile rename and delete.
 */
namespace QuabeVia.Components.Settings.AudioWizardNew
{
    using System.Windows.Input;

    public interface IAudioWizardViewModel : ISelectableViewModel
    {
        ICommand RestartMediaCommand { get; set; }

        ICommand PlaySpeakerOutputCommand { get; }

        ICommand PlayNotificationOutputCommand { get; }

        ICommand OpenWindowsNativePanelCommand { get; }

        ICommand UpdateProfileNameCommand { get; }

        ICommand DeleteProfileCommand { get; }
    }
}
