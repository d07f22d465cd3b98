/*
 * Checks how CdtRequestCallWellItem shows a pending dial-out and releases it through the manager,
 * and that it rejects a connection whose underlying object is not a line request. Also checks that
 * CdtBoxOnConnectionStrategy boxes a line into a real ConnectionStore and that a toggle releases
 * it again. The fakes are DispatchProxy objects backed by the Answers class of another test, which
 * returns getter values from a dictionary and records each invocation.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using C9CallTypes.CloudDialTone.CallWell;
using C9CallTypes.CloudDialTone.Connection;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9CallTypes.CloudDialTone.Contracts.Services;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using MineTra.Contracts;
using Xunit;
using Answers = DrameNix.Tests.CloudDialTone.CdtTransferConferenceTests.Answers;

namespace DrameNix.Tests.CloudDialTone
{
    public class CdtCallWellTests
    {
        /// <summary>
        /// The proxy object is itself the Answers instance, so the cast works. Each value is stored
        /// under "get_" plus its name, so it answers that property getter.
        /// </summary>
        private static T Make<T>(out Answers answers, params (string, object)[] values)
        {
            var proxy = DispatchProxy.Create<T, Answers>();
            answers = (Answers)(object)proxy;
            foreach (var (k, v) in values) answers.Values["get_" + k] = v;
            return proxy;
        }

        /// <summary>
        /// The request becomes the connection's Underlying; the device is always LeftHandset and
        /// the other arguments are null.
        /// </summary>
        private static CdtRequestCallWellItem Item(object request, ICdtManager manager) =>
            new CdtRequestCallWellItem(null, Make<IConnection>(out _, ("Underlying", request)), AudioDeviceTarget.LeftHandset, manager, null, null);

        [Fact]
        public void ADialOutWaitingForALineShowsTheSpeedDialsLabelOrTheNumberAndReleasesThroughTheManager()
        {
            var manager = Make<ICdtManager>(out var calls);
            var extension = Make<ICdtExtensionViewModel>(out _, ("ExtensionNumber", "4001"));
            var fromNumber = Item(new CdtExtensionAppearanceRequest(manager) { Extension = extension, Number = "5551234" }, manager);
            var fromSpeedDial = Item(new CdtExtensionAppearanceRequest(manager)
            {
                Extension = extension, Number = "5551234", SpeedDialInvokedFrom = Make<ICdtSpeedDialViewModel>(out _, ("ButtonLabel", "Desk B"))
            }, manager);

            // With no speed dial the label is the dialled number, and the extension comes from the
            // extension view model.
            Assert.Equal(("5551234", "4001", true), (fromNumber.CallWellLabel, fromNumber.Extension, fromNumber.IsReady));
            Assert.Equal("Desk B", fromSpeedDial.CallWellLabel);

            fromNumber.QuickReleaseCommand.Execute(null);
            // A quick release must call the manager's Release with the item itself and
            // InvokeSource.Unknown.
            var release = calls.Invoked.Single(i => i.Item1 == "Release").Item2;
            Assert.Equal(new object[] { fromNumber, InvokeSource.Unknown }, release);
        }

        [Fact]
        public void AConnectionThatIsNoLineRequestCannotBeShown()
        {
            // An ICdtExtensionAppearanceModel as Underlying is not a request, so the item's
            // constructor throws InvalidDataException.
            Assert.Throws<InvalidDataException>(() => Item(Make<ICdtExtensionAppearanceModel>(out _), Make<ICdtManager>(out _)));
        }

        [Fact]
        public void BoxingOnALineConnectsItOnTheChosenDeviceAndAToggleReleasesIt()
        {
            var store = new ConnectionStore();
            var preferences = Make<IUserPreferenceCacheService>(out _, ("General", new General()));
            var strategy = new CdtBoxOnConnectionStrategy(null, store, Make<IAudioDeviceManager>(out _), preferences);
            var line = Make<ICdtExtensionAppearanceModel>(out _, ("C9RefNum", "CDT_9_1"), ("CallType", CallType.CloudDialTone));

            var boxed = strategy.Execute(new CdtBoxOnConnectionRequest(line, CloudDialToneBoxedOnInvokeMode.Box, AudioDeviceTarget.LeftHandset, InvokeSource.Ui));
            Assert.Equal(AudioDeviceTarget.LeftHandset, boxed.ToConnect.Device);
            // The store looks up the box-on connection by the line's ref and returns the same
            // object the strategy connected.
            Assert.Same(boxed.ToConnect, store.Match<ICloudDialToneBoxOnConnection>("CDT_9_1"));

            // A toggle on an already boxed line releases it: it connects nothing, releases the
            // earlier connection and empties the store.
            var released = strategy.Execute(new CdtBoxOnConnectionRequest(line, CloudDialToneBoxedOnInvokeMode.Toggle, AudioDeviceTarget.LeftHandset, InvokeSource.Ui));
            Assert.Null(released.ToConnect);
            Assert.Same(boxed.ToConnect, released.ToRelease.Single());
            Assert.Null(store.Match<ICloudDialToneBoxOnConnection>("CDT_9_1"));
        }
    }
}
