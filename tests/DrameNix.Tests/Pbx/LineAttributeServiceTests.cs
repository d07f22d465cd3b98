using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using C9CallTypes.Pbx.Services.ExtensionServices;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Extension;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Components.UserPreferences;
using Xunit;
using ExtensionInfo = DrariRia.Dto.ExtensionInfo;
using Fake = DrameNix.Tests.Pbx.CallManagerTests.Fake;

namespace DrameNix.Tests.Pbx
{
    public class LineAttributeServiceTests
    {
        [Fact]
        public void LinesWithoutARingtoneTakeTheDefaultsEvenWithAStoredIndexPastTheRingtones()
        {
            var preferences = Fake.Of<IUserPreferenceCacheService>(out var preferencesFake);
            // Saving preferences completes at once with true.
            preferencesFake.On["SaveAsync"] = _ => Task.FromResult(true);
            var ringtones = Fake.Of<IRingtoneService>(out var ringtonesFake);
            ringtonesFake.On["get_ActiveRingtones"] = _ => new Dictionary<string, string> { ["Bell"] = "bell.wav", ["Chime"] = "chime.wav" };
            // The stored value 7 lies past the two active ringtones, which are the only ones Setup
            // can choose from.
            ringtonesFake.On["GetRingtonePairings"] = _ => new Dictionary<string, string[]> { ["101"] = new[] { "7", "1", "" } };
            var lines = new List<ExtensionInfo> { new ExtensionInfo { Extension = "101" }, new ExtensionInfo { Extension = "102" } };
            var cache = Fake.Of<IExtensionInfoCacheService>(out var cacheFake);
            cacheFake.On["get_Extensions"] = _ => lines;
            var service = new LineAttributeService(preferences, Fake.Of<IApplicationSettingsCacheService>(), Fake.Of<IUserInfoCacheService>(), ringtones, Fake.Of<C9CallTypes.Pbx.Contracts.Services.ExtensionServices.IExtensionService>(), cache);

            // Result blocks until Setup finishes, and Setup must report true.
            Assert.True(service.Setup(new CancellationTokenSource()).Result);

            // The proxy returns the same object each time a getter is read, so this reads the
            // defaults Setup could see.
            var defaults = preferences.Pbx.ClickToCallLineDefaults;
            Assert.All(lines, line => Assert.Equal((defaults.Ringtone, defaults.RingCadence), (line.Ringtone, line.RingCadence)));
        }
    }
}
