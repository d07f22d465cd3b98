using System;
using System.Threading.Tasks;
using DrameNix.Tests.Components;
using QuabeVia.Components.Community.Contacts;
using QuabeVia.Components.RequestInvitation;
using Xunit;

namespace DrameNix.Tests.Community
{
    /// <summary>The shared contacts screen built by its constructor over fakes of the services it takes.</summary>
    public class SharedContactsTests
    {
        // A contact load that fails ends the loading state, so the screen is not left showing "Loading...".
        [Fact]
        public void A_failed_contact_load_ends_the_loading_state()
        {
            var contacts = Fake.Of<ICommunityContactService>((name, _) => name == "LoadAsync" ? Task.FromException(new TimeoutException()) : null);
            var speedDials = Fake.Of<QuabeVia.Components.ExtensionAppearances.ISpeedDialExtensionManagerFactory>((name, _) => name == "GetOutBoundExtensions" ? new[] { "200" } : null);
            var screen = Fake.Build<CommunitySharedContactsViewModel>(contacts, speedDials);

            screen.OnLoaded();

            Assert.False(screen.IsBusy);
        }
    }
}
