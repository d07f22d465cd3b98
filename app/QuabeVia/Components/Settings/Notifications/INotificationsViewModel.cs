/*
 * Notification settings contract. Each of the on-hook and off-hook states gets a ring tone
 * selection from RingTones, three boolean modes, and test-play, focus-lost and selection commands.
 * An activity indication time list with a chosen value and an intercom popup flag complete it.
 */
namespace QuabeVia.Components.Settings.Notifications
{
    using System.Collections.Generic;
    using System.Windows.Input;

    public interface INotificationsViewModel : ISelectableViewModel
    {
        List<ComboBoxTimePair> ActivityIndicationTimes { get; set; }

        List<string> RingTones { get; }

        string SelectedRingToneOnHook { get; set; }

        string SelectedRingToneOffHook { get; set; }

        bool OnHookNone { get; set; }

        bool OnHookSingle { get; set; }

        bool OnHookContinuous { get; set; }

        /// <summary>
        /// An int, while ActivityIndicationTimes holds ComboBoxTimePair items.
        /// </summary>
        int RecentActivityIndication { get; set; }

        bool OffHookNone { get; set; }

        bool OffHookSingle { get; set; }

        bool OffHookContinuous { get; set; }

        bool IntercomPopupEnabled { get; set; }

        ICommand PlayTestAudioOnHook { get; set; }

        ICommand PlayTestAudioOffHook { get; set; }

        ICommand OnHookButtonFocusLost { get; set; }

        ICommand OffHookButtonFocusLost { get; set; }

        ICommand OnHookCommand { get; set; }

        ICommand OffHookCommand { get; set; }
    }
}
