/*
 * Redials a call-history entry either as a cloud dial-tone call or as a SIP intercom call. The
 * dial-tone path picks an extension for the entry and invokes the entry's preferred number on it.
 * The intercom path resolves the far-end user from the preferred number, finds a matching speed
 * dial and requests the intercom. When neither an extension nor a user can be found, both paths
 * raise an error toast and a banner, then return without calling.
 */
using System.Linq;
using System.Threading.Tasks;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Contracts.Services;
using C9CallTypes.Intercom.Contracts.Services.UserService;
using C9CloudHub.Contracts.Services;
using MineTra.Contracts;
using DrariRia.Dto;
using DrameNix.Common;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.DialPadState;

namespace QuabeVia.Components.CallHistory
{
	public class CallHistoryRedialService : ICallHistoryRedialService
	{
		private readonly ICdtManager _cdtManager;
		private readonly IAudioDeviceManager _audioDeviceManager;
		private readonly INotificationService _notificationService;
		private readonly IDynamicIntercomService _dynamicIntercomService;
		private readonly IDynamicIntercomUserService _dynamicIntercomUserService;
		private readonly ICloudHubService _cloudHubService;

		public CallHistoryRedialService( ICdtManager cdtManager
									   , IDynamicIntercomService dynamicIntercomService
									   , IDynamicIntercomUserService dynamicIntercomUserService
		                               , IAudioDeviceManager audioDeviceManager
		                               , INotificationService notificationService
									   , ICloudHubService cloudHubService )
		{
			_cdtManager = cdtManager;
			_audioDeviceManager = audioDeviceManager;
			_notificationService = notificationService;
			_dynamicIntercomService = dynamicIntercomService;
			_dynamicIntercomUserService = dynamicIntercomUserService;
			_cloudHubService = cloudHubService;
		}

		public void OnCdtRedial( ICallHistoryEntry entry, InvokeSource invokeSource )
		{
			// The extension holding an appearance whose C9RefNum equals the entry's UniqueId is
			// preferred; FirstOrDefault yields null when none matches.
			var extension = _cdtManager.Extensions.FirstOrDefault( e =>
				e.Appearances.Any( a => a.C9RefNum == entry.UniqueId ) );
			// The property pattern also fails on null, so a missing, non-outbound or unregistered
			// match all fall back to the default extension.
			if( extension is not { IsOutboundChannel: true, IsRegistered: true } )
			{
				extension = _cdtManager.GetDefaultOutboundRegisteredExtension();
			}

			if( extension == null )
			{
				var errorMessage = "No outbound extensions are available to make a call. Please select or register an outbound extension.";
				_notificationService.ToastOrPublish( errorMessage
					, NotificationLevel.Error
					, "Redial Failed"
					, "Button: " + entry.ButtonLabel );
				// show to admin for redial cdt failure
				_cloudHubService.ShowBanner( errorMessage, NotificationLevel.Error, true );
				return;
			}

			// Privacy follows the privacy service's default, the device comes from the cloud
			// dial-tone target, and the entry is passed as redialFrom.
			_cdtManager.InvokeNumber( extension, 
				entry.PreferredNumber, invokeSource,
				_cdtManager.PrivacyService.IsPrivacyDefaultOn,
				default,
				_audioDeviceManager.GetTargetDevice( CallType.CloudDialTone ),
				default,
				entry.ExtensionNumber,
				redialFrom: entry );
		}

		public async Task OnSipIntercomRedial( ICallHistoryEntry entry, IDynamicIntercomUserService dynamicIntercomUserService, InvokeSource invokeSource )
		{
			IDynamicIntercomUser redialUser = default;

			// For example, "1001@host" splits into two non-empty parts and looks up "1001". A
			// value of "1001", "@host" or "a@b@c", or a null number, leaves redialUser null and
			// takes the error path.
			var destination = entry.PreferredNumber?.Split( '@' );
			if( destination?.Length == 2 )
			{
				if( destination.All( p => !string.IsNullOrEmpty( p ) ) )
				{
					var dynamicIntercomUser = await _dynamicIntercomUserService.GetSipIntercomUser( destination[0] );

					redialUser = dynamicIntercomUser;
				}
			}

			if( redialUser == null )
			{
				_notificationService.ToastOrPublish( "SIP Dynamic Intercom farEnd User cannot be retrieved"
					, NotificationLevel.Error
					, "Redial Failed"
					, "Button: " + entry.ButtonLabel );
				_cloudHubService.ShowBanner( "SIP Dynamic Intercom farEnd User cannot be retrieved", NotificationLevel.Error, true );
				return;
			}

			// The speed dial can be null when no entry's user Id equals the user's UserId; it is
			// passed on unchanged.
			var sipDirectoryModel = _dynamicIntercomService.SipSpeedDials.FirstOrDefault( s => Equals( s.User.Id, redialUser.UserId ) );
			
			await _dynamicIntercomService.RequestSipIntercom( redialUser, invokeSource, sipDirectoryModel, _audioDeviceManager.IntercomDefaultDevice, default, entry );
				
		}
	}
}
