/*
 * Checks that, for a cloud dial tone user, completing a speed-dial conference calls the cloud dial
 * tone manager. UseUnsupervisedConference decides whether CompleteUnsupervisedConference or
 * CompleteConference is called, and the leg is passed unchanged.
 */
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9CallTypes.Pbx.Services.PbxServices;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Tests.Components;
using QuabeVia.Components.ExtensionAppearances;
using Xunit;

namespace DrameNix.Tests.DialBoard
{
    public class SpeedDialExtensionManagerFactoryTests
    {
        [Theory]
        [InlineData(true, "CompleteUnsupervisedConference")]
        [InlineData(false, "CompleteConference")]
        public void ACloudDialToneUserCompletesTheConferenceTheDialToneManagerUses(bool unsupervised, string expected)
        {
            // Putting the cloud dial tone product in DialToneProducts is what sends
            // CompleteConference to the cloud dial tone manager.
            var general = new General { DialToneProducts = General.CloudDialToneProduct };
            var cdtManager = Fake.Of<ICdtManager>((name, args) => name == "get_UseUnsupervisedConference" ? unsupervised : null);
            var factory = new SpeedDialExtensionManagerFactory(Fake.Of<IPbxManager>(), cdtManager,
                Fake.Of<IUserPreferenceCacheService>((name, args) => name == "get_General" ? general : null), Fake.Of<IUIClickModeService>());
            var legTwo = Fake.Of<ICdtExtensionAppearanceModel>();

            factory.CompleteConference(legTwo);

            // Exactly one method whose name starts with "Complete" must be called on the manager.
            var call = Assert.Single(Fake.CallsOf(cdtManager), c => c.Name.StartsWith("Complete"));
            Assert.Equal(expected, call.Name);
            Assert.Same(legTwo, call.Args[0]);
        }
    }
}
