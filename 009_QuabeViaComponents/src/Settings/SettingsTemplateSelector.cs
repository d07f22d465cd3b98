/*
 * Picks the DataTemplate for one settings page by testing the item against each concrete page view
 * model type in turn and returning the template property set for that type. The template
 * properties are plain settable properties, so they are filled in where the selector is declared.
 * Any property left unset makes its page resolve to null.
 */
using System.Windows;
using System.Windows.Controls;
using QuabeVia.Components.Neighbor;
using QuabeVia.Components.Settings.Application;
using QuabeVia.Components.Settings.AudioWizardNew;
using QuabeVia.Components.Settings.ButtonBoard;
using C9CallTypes.Pbx.Wpf.Settings;
using QuabeVia.Components.Settings.CloudDialtone;
using QuabeVia.Components.Settings.CloudHub;
using QuabeVia.Components.Settings.FunctionKeys;
using QuabeVia.Components.Settings.Groups;
using QuabeVia.Components.Settings.Notifications;

namespace QuabeVia.Components.Settings
{
    public class SettingsTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Each template below is returned for exactly one view model type in SelectTemplate.
        /// </summary>
        public DataTemplate ApplicationTemplate { get; set; }
        public DataTemplate BroadcastGroupsTemplate { get; set; }
        public DataTemplate AudioDevicesTemplate { get; set; }
        public DataTemplate NotificationsTemplate { get; set; }
        public DataTemplate CloudHubTemplate { get; set; }
        public DataTemplate CloudHubVersionMismatchTemplate { get; set; }
        public DataTemplate FunctionKeysTemplate { get; set; }
        public DataTemplate ClickToCallTemplate { get; set; }
        public DataTemplate CloudDialtoneTemplate { get; set; }
        public DataTemplate ButtonBoardTemplate { get; set; }
        public DataTemplate LogOutTemplate { get; set; }
        public DataTemplate DynamicNeighborsTemplate { get; set; }

        /// <summary>
        /// Checks run top to bottom and the first match wins, so a type derived from one listed
        /// earlier would get the earlier template. A new page type needs both a property and a
        /// check here.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is ApplicationViewModel)
            {
                return ApplicationTemplate;
            }

            if (item is GroupsViewModel)
            {
                return BroadcastGroupsTemplate;
            }

            if (item is AudioWizardViewModel)
            {
                return AudioDevicesTemplate;
            }

            if (item is NotificationsViewModel)
            {
                return NotificationsTemplate;
            }

            if (item is CloudHubSettingsViewModel)
            {
                return CloudHubTemplate;
            }

            if (item is CloudHubVersionMismatchSettingsViewModel)
            {
                return CloudHubVersionMismatchTemplate;
            }

            if (item is FunctionKeySettingsViewModel)
            {
                return FunctionKeysTemplate;
            }

            if (item is ClickToCallSettingsViewModel)
            {
                return ClickToCallTemplate;
            }

            if (item is CloudDialtoneSettingsViewModel)
            {
                return CloudDialtoneTemplate;
            }

            if (item is ButtonBoardViewModel)
            {
                return ButtonBoardTemplate;
            }

            // The exit page is shown with LogOutTemplate.
            if (item is ExitApplicationViewModel)
            {
                return LogOutTemplate;
            }

            if (item is DynamicNeighborsViewModel)
            {
                return DynamicNeighborsTemplate;
            }

            // Anything not matched, null included, gets null, so this selector supplies no
            // template for it.
            return null;
        }
    }
}
