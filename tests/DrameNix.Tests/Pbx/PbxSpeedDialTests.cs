/*
 * Exercises PbxSpeedDialViewModel and its settings dialog with collaborators from Fake.Of in the
 * test components. SpeedDial builds a view model whose PBX manager has no extensions and gives a
 * default extension numbered 100. The float manager and contacts repository are passed in so their
 * recorded calls can be read afterwards. One test follows the float flag through a hold, no call
 * and a second hold. The other saves a contact that has only a stored preferred type and checks
 * which type it keeps.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using C9CallTypes.Pbx;
using C9CallTypes.Pbx.AdvancedSettings;
using C9CallTypes.Pbx.Contracts;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using C9CallTypes.Pbx.Services.PbxServices;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using DalbeDex.Common.Components.Services.DirectoryServices;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Community;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Contracts.Contacts;
using DrameNix.Contracts.Pagination;
using DrameNix.Tests.Components;
using MineTra.Contracts;
using Prism.Services.Dialogs;
using Xunit;

namespace DrameNix.Tests.Pbx
{
    /// <summary>A speed dial of the PBX (038) on fakes: no extensions, the float manager and repository record.</summary>
    public class PbxSpeedDialTests
    {
        private static PbxSpeedDialViewModel SpeedDial(ContactInfo contact, IPaginationFloatManager floats, IContactsRepository contacts = null) =>
            new PbxSpeedDialViewModel(Fake.Of<ILogService>(),
                Fake.Of<IPbxManager>((name, args) => name switch
                {
                    "get_OutboundExtensions" => new List<IPbxExtensionViewModel>(),
                    "get_Extensions" => new List<IPbxExtensionViewModel>(),
                    "GetDefaultExtension" => Fake.Of<C9CallTypes.Pbx.Contracts.Services.ExtensionServices.IExtension>((n, a) => n == "get_Number" ? "100" : null),
                    _ => null
                }),
                Fake.Of<IButtonStore>(), contact, contacts ?? Fake.Of<IContactsRepository>(), Fake.Of<IDialogService>(),
                Fake.Of<INotificationService>(), floats, Fake.Of<ICloudHubService>(), Fake.Of<IUIClickModeService>(),
                Fake.Of<IUserInfoCacheService>());

        /// <summary>
        /// A call that answers only its state; every other member returns null.
        /// </summary>
        private static ICallModel Call(CallUiStates state) =>
            Fake.Of<ICallModel>((name, args) => name == "get_CallState" ? state : null);

        [Fact]
        public void ASpeedDialFloatsAgainWhenANewCallGoesOnHoldAfterAHeldCallEnded()
        {
            var floats = Fake.Of<IPaginationFloatManager>();
            var speedDial = SpeedDial(new ContactInfo { Id = 7 }, floats);

            // Each RefreshState after changing CallModel sets the float once: a held call gives
            // true, no call gives false, and a new held call gives true again.
            speedDial.CallModel = Call(CallUiStates.Hold);
            speedDial.RefreshState();
            speedDial.CallModel = null;
            speedDial.RefreshState();
            speedDial.CallModel = Call(CallUiStates.Hold);
            speedDial.RefreshState();

            // The second SetItem argument is the float flag; the third true shows the refresh
            // after the ended call was not skipped.
            Assert.Equal(new object[] { true, false, true },
                Fake.CallsOf(floats).Where(c => c.Name == "SetItem").Select(c => c.Args[1]));
        }

        [Fact]
        public async Task ASpeedDialWhoseContactHasNoPreferredNumberIsSavedWithItsStoredType()
        {
            // Any member whose name starts with EditContact succeeds; other calls return null.
            var contacts = Fake.Of<IContactsRepository>((name, args) => name.StartsWith("EditContact") ? Task.FromResult(true) : null);
            // The contact has no phone numbers, only Mobile stored as its preferred type.
            var contact = new ContactInfo { Id = 7, FirstName = "Ann", LastName = "Lee", PreferredPhoneType = PhoneNumberType.Mobile };
            // The cloud hub reports no devices and the user info is an empty UserInfo.
            var settings = new PbxSpeedDialSettings(SpeedDial(contact, Fake.Of<IPaginationFloatManager>(), contacts),
                Fake.Of<ICloudHubService>((name, args) => name == "GetDevices" ? new List<C9CloudHub.Contracts.Device.ICloudHubDeviceController>() : null),
                Fake.Of<IUserInfoCacheService>((name, args) => name == "get_Value" ? new UserInfo() : null));

            // Saving is allowed even though the contact has no numbers.
            Assert.True(settings.CanSave);
            await settings.Save();

            // The contact passed to EditContactSpeedDial must still prefer Mobile.
            var saved = (IContactInfo)Fake.CallsOf(contacts).Single(c => c.Name == "EditContactSpeedDial").Args[0];
            Assert.Equal(PhoneNumberType.Mobile, saved.PreferredPhoneType);
        }
    }
}
