using MineTra.Contracts;
using DrameNix.Common.Components.UserPreferences;
using Xunit;

namespace DrameNix.Tests.Settings
{
    public class UserPreferenceCacheTests
    {
        // A user with no stored preferences: the handset device is simply unset.
        [Fact]
        public void Preferences_without_an_audio_section_give_an_unset_handset_device()
        {
            var cache = new UserPreferenceCacheService(null, null, null, null);
            cache.InitData(null);

            Assert.Null(cache.GetOutputDeviceName(AudioDeviceTarget.Handset));
        }
    }
}
