using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using DrameNix.Tests.Components;
using QuabeVia.Components.Community.Contacts;
using QuabeVia.Components.RequestInvitation;
using Xunit;

namespace DrameNix.Tests.Community
{
    /// <summary>The shared contacts screen built by its constructor over fakes of the services it takes.</summary>
    public class SharedContactsMendTests
    {
        // Services whose members name WPF types cannot be faked here; the constructor only keeps them.
        private static object FakeOrNone(Type type)
        {
            try { return DispatchProxy.Create(type, typeof(Fake)); }
            catch (System.IO.FileNotFoundException) { return null; }
        }

        // A contact load that fails ends the loading state, so the screen is not left showing "Loading...".
        [Fact]
        public void A_failed_contact_load_ends_the_loading_state()
        {
            var contacts = Fake.Of<ICommunityContactService>((name, _) => name == "LoadAsync" ? Task.FromException(new TimeoutException()) : null);
            var speedDials = Fake.Of<QuabeVia.Components.ExtensionAppearances.ISpeedDialExtensionManagerFactory>((name, _) => name == "GetOutBoundExtensions" ? new[] { "200" } : null);
            var given = new object[] { contacts, speedDials };
            var ctor = typeof(CommunitySharedContactsViewModel).GetConstructors().Single();
            var screen = (CommunitySharedContactsViewModel)ctor.Invoke(ctor.GetParameters()
                .Select(p => given.FirstOrDefault(p.ParameterType.IsInstanceOfType) ?? FakeOrNone(p.ParameterType)).ToArray());

            screen.OnLoaded();

            Assert.False(screen.IsBusy);
        }
    }
}
