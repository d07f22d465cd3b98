/*
 * Picks the settings page template for a data item by testing the item's runtime type against a
 * fixed list of view model types. Each type is paired with a template property that is set from
 * outside before selection runs.
 */
using System.Windows;
using System.Windows.Controls;
using QuabeVia.Components.Neighbor;
using QuabeVia.Components.Settings.Application;
using QuabeVia.Components.Settings.AudioWizardNew;
using QuabeVia.Components.Settings.FunctionKeys;
using QuabeVia.Components.Settings.Notifications;
using C9CloudHub.Wpf;
using C9CallTypes.CloudDialTone.Wpf.Settings;
using C9CallTypes.Group.Wpf.Settings;
using C9CallTypes.Pbx.Wpf.Settings;
using C9ButtonBoard.Wpf.Settings;
using CloudHubVersionMismatchSettingsViewModel = QuabeVia.Components.Settings.CloudHub.CloudHubVersionMismatchSettingsViewModel;

namespace QuabeVia.Components.Settings
{
	/// <summary>
	/// Maps each settings page view model to its template by runtime type. An unmatched item gets
	/// null, which means WPF falls back to its default template lookup.
	/// </summary>
	public class SettingsTemplateSelector : DataTemplateSelector
	{
		/// <summary>
		/// Each template property is returned as it stands and never checked, so a page whose
		/// template was not assigned also gets null.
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
		/// The container is ignored, and only the item's type decides the result.
		/// </summary>
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			// Cases are tested top to bottom and the first type match wins, so if a listed type
			// derived from one above it, the earlier template would be used. A null item matches
			// no type pattern and falls to default.
			switch (item)
			{
				case ApplicationViewModel _:
					return ApplicationTemplate;
				case GroupsViewModel _:
					return BroadcastGroupsTemplate;
				case AudioWizardViewModel _:
					return AudioDevicesTemplate;
				case NotificationsViewModel _:
					return NotificationsTemplate;
				case CloudHubSettingsViewModel _:
					return CloudHubTemplate;
				case CloudHubVersionMismatchSettingsViewModel _:
					return CloudHubVersionMismatchTemplate;
				case FunctionKeySettingsViewModel _:
					return FunctionKeysTemplate;
				case ClickToCallSettingsViewModel _:
					return ClickToCallTemplate;
				case CloudDialtoneSettingsViewModel _:
					return CloudDialtoneTemplate;
				case ButtonBoardViewModel _:
					return ButtonBoardTemplate;
				// The exit page view model is served by the template named for logging out.
				case ExitApplicationViewModel _:
					return LogOutTemplate;
				case DynamicNeighborsViewModel _:
					return DynamicNeighborsTemplate;
				default:
					return null;

			}
		}


	}
}
