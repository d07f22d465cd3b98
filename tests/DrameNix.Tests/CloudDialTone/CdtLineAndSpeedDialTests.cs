/*
 * Checks five separate behaviours of cloud dial tone lines and speed dials. Each test builds its
 * own fakes with Fake.Of or Fake.Build, and the lambdas given to them answer members by name and
 * return null for anything they do not name. Covered are an extension reporting registration after
 * an unsubscribe, speed dial settings falling back to a contact's only number, a speed dial press
 * with no usable outbound extension, a consult beside a line on transfer hold, and a held line
 * that is unsubscribed. The tests share no state.
 */
using System.Collections.Generic;
using System.Linq;
using C9CallTypes.CloudDialTone;
using C9CallTypes.CloudDialTone.AdvancedSettings;
using C9CallTypes.CloudDialTone.Connection;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9CallTypes.CloudDialTone.Services;
using C9Logging.Contracts;
using DrameNix.Common.Community;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Contracts.Contacts;
using DrariRia.Dto;
using DrameNix.Tests.Components;
using C9StateMachine;
using MineTra.Contracts;
using Xunit;

namespace DrameNix.Tests.CloudDialTone
{
    public class CdtLineAndSpeedDialTests
    {
        [Fact]
        public void AnExtensionUnsubscribedBeforeItRegisteredTellsTheManagerWhenItRegisters()
        {
            // The manager fake answers nothing, so it only records the calls the extension makes
            // on it.
            var manager = Fake.Of<ICdtManager>();
            var extension = Fake.Build<CdtExtensionModel>(manager, new CdtUserExtension { ExtensionNumber = "4001", RecordingOption = RecordingOption.RecordingOff });

            // Unsubscribing first is the point of the test: the registration that follows must
            // still reach the manager.
            extension.UnSubscribe();
            extension.UpdateRegistrationStatus(true);

            // Exactly one UpdateRegistry call is expected, and its first argument must be true.
            Assert.Equal(new object[] { true }, Fake.CallsOf(manager).Where(c => c.Name == "UpdateRegistry").Select(c => c.Args[0]));
        }

        [Fact]
        public void SpeedDialSettingsOpenForAContactWhosePreferredTypeHasNoNumber()
        {
            // The preferred type is Business, but the contact has only a mobile number, so the
            // preferred type points at an empty field.
            var contact = new ContactInfo { MobilePhone = "5551234", PreferredPhoneType = PhoneNumberType.Business, BoxOnGroupBroadcasts = new List<string>() };
            // The manager has no extensions, and the other services below give an empty user, no
            // devices and no groups, so the contact is the only source of numbers.
            var manager = Fake.Of<ICdtManager>((n, a) => n == "get_Extensions" ? new List<ICdtExtensionViewModel>() : null);
            var speedDial = Fake.Of<ICdtSpeedDialViewModel>((n, a) => n switch { "get_Contact" => contact, "get_ButtonLabel" => "Desk B", "get_CdtManager" => manager, _ => null });

            var settings = Fake.Build<CdtSpeedDialSettings>(speedDial, Fake.Of<IUserInfoCacheService>((n, a) => n == "get_Value" ? new UserInfo() : null),
                Fake.Of<C9CloudHub.Contracts.Services.ICloudHubService>((n, a) => n == "GetDevices" ? new C9CloudHub.Contracts.Device.ICloudHubDeviceController[0] : null),
                Fake.Of<C9CallTypes.Group.Contracts.IGroupStore>((n, a) => n == "get_Groups" ? new List<C9CallTypes.Group.Contracts.IGroupDialPadItem>() : null));

            // No default is chosen, because the preferred type has no number behind it.
            Assert.Null(settings.DefaultContactNumber);
            // The settings still offer the contact's mobile number, and it is the only entry.
            Assert.Equal("5551234", Assert.Single(settings.ContactNumbers).PhoneNumber);
        }

        [Fact]
        public void AContactsSpeedDialWithNoRegisteredOutboundExtensionIsIgnoredWithAnError()
        {
            var notifications = Fake.Of<INotificationService>();
            // Only the notification and log services are passed in; every other manager dependency
            // is filled by CdtManagerTests.Manager.
            var manager = CdtManagerTests.Manager(out _, out _, out _, notifications, Fake.Of<ILogService>());
            // This extension answers only IsOutboundChannel and ExtensionNumber and gives nothing
            // for its registration.
            manager.Extensions.Add(Fake.Of<ICdtExtensionViewModel>((n, a) => n == "get_IsOutboundChannel" ? true : n == "get_ExtensionNumber" ? "4001" : null));
            // OutboundExtensions is written through reflection. The Where query is deferred, so it
            // reads manager.Extensions each time it is enumerated.
            typeof(CdtManager).GetProperty(nameof(CdtManager.OutboundExtensions)).SetValue(manager, manager.Extensions.Where(e => e.IsOutboundChannel));

            manager.InvokeSpeedDial(new ContactInfo { MobilePhone = "5551234", PreferredPhoneType = PhoneNumberType.Mobile }, InvokeSource.Ui);

            // A single notification must be raised, and its first argument is this exact message.
            Assert.Equal("Speed dial press ignored. Failed to allocate registered outbound extension.", Assert.Single(Fake.CallsOf(notifications)).Args[0]);
        }

        [Fact]
        public void AConsultOnALineWhileAnotherIsOnTransferHoldLeavesTheLineConnected()
        {
            var connections = new ConnectionStore();
            // Each fake line answers only its C9RefNum and a CloudDialTone call type.
            ICdtExtensionAppearanceModel Line(string id) => Fake.Of<ICdtExtensionAppearanceModel>((n, a) => n switch { "get_C9RefNum" => id, "get_CallType" => CallType.CloudDialTone, _ => null });
            // CDT_5_1 sits on the left handset on transfer hold, next to the line under test.
            connections.CreateCloudDialToneConnection(AudioDeviceTarget.LeftHandset, Line("CDT_5_1"), CloudDialToneInvokeMode.TransferHold);
            var line = Line("CDT_5_2");
            // CDT_5_2 is connected on the same device before the consult is pressed on it.
            connections.CreateCloudDialToneConnection(AudioDeviceTarget.LeftHandset, line, CloudDialToneInvokeMode.Connect);
            var strategy = new CdtUnsupervisedConferenceActionStrategy(connections,
                Fake.Of<IAudioDeviceManager>((n, a) => n == "GetTargetDevice" ? AudioDeviceTarget.LeftHandset : null),
                Fake.Of<IUserPreferenceCacheService>((n, a) => n == "get_Pbx" ? new DrameNix.Common.Components.UserPreferences.Pbx() : null));

            var result = strategy.Execute(new CdtUnsupervisedConferenceActionRequest(line, CloudDialToneInvokeMode.CloudConsult, null, InvokeSource.Ui));

            // The consult asks for nothing new to connect.
            Assert.Null(result.ToConnect);
            // CDT_5_2 keeps the Connect mode it had before the consult.
            Assert.Equal(CloudDialToneInvokeMode.Connect, connections.Match<CloudDialToneConnection>("CDT_5_2")?.InvokeMode);
        }

        [Fact]
        public void ALineOnHoldIsUnsubscribedAndGoesOffline()
        {
            // The extension answers IHoldRecallEnabled as true and nothing else.
            var extension = Fake.Of<ICdtExtensionViewModel>((n, a) => n == "get_IHoldRecallEnabled" ? true : null);
            var preferences = Fake.Of<IUserPreferenceCacheService>((n, a) => n == "get_General" ? new DrameNix.Common.Components.UserPreferences.General() : null);
            var manager = Fake.Of<ICdtManager>((n, a) => n == "get_PrivacyService" ? Fake.Of<DrameNix.Common.IPrivacyService>() : null);
            var line = Fake.Build<CdtExtensionAppearanceModel>(manager, extension, preferences, new CdtAppearance { C9RefNum = "CDT_6_1" }, 1);
            // The line is moved through Idle before it is put into IHold.
            line.State = CdtState.Idle;
            line.State = CdtState.IHold;

            // The unsubscribe happens while the line is in IHold.
            line.UnSubscribe();

            Assert.True(line.State.IsOffline);
        }
    }
}
