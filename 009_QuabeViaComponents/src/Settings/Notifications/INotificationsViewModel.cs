/*
 * Declares a selectable notifications view model with ring tone choices, on-hook and off-hook ring
 * modes, an intercom popup flag, and settable commands for test audio, focus loss and hook modes.
 */
#region Imports

using System.Collections.Generic;
using System.Windows.Input;

#endregion

namespace QuabeVia.Components.Settings.Notifications
{
    public interface INotificationsViewModel : ISelectableViewModel
    {
        List<ComboBoxTimePair> ActivityIndicationTimes { get; set; }

        List<string> RingTones { get; }

        string SelectedRingToneOnHook { get; set; }

        string SelectedRingToneOffHook { get; set; }

        /// <summary>
        /// None, Single and Continuous are three separate settable bools for each hook state, and
        /// the interface itself does not make them exclusive.
        /// </summary>
        bool OnHookNone { get; set; }

        bool OnHookSingle { get; set; }

        bool OnHookContinuous { get; set; }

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
