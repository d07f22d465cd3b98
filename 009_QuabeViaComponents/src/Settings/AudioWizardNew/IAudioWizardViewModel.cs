/*
 * Declares a selectable audio-settings view model made of six commands and a visibility flag.
 */
using System.Windows.Input;

namespace QuabeVia.Components.Settings.AudioWizardNew
{
    public interface IAudioWizardViewModel : ISelectableViewModel
    {
        /// <summary>
        /// Nullable, so it has three states: true, false and null.
        /// </summary>
        bool? EnterpriseVisibility { get; }
        ICommand RestartMediaCommand { get; set; }
        ICommand PlaySpeakerOutputCommand { get; }
        ICommand PlayNotificationOutputCommand { get; }
        ICommand OpenWindowsNativePanelCommand { get; }
        ICommand UpdateProfileNameCommand { get; }
        ICommand DeleteProfileCommand { get; }
    }
}
