using System.Threading.Tasks;
using DalbeDex.Common.Components.Services.DirectoryServices;
using DrameNix.Common.Community;
using DrameNix.Contracts.Pagination;
using DrameNix.Tests.Components;
using QuabeVia.Components.Community.Contacts;
using QuabeVia.Components.RequestInvitation;
using Xunit;

namespace DrameNix.Tests.Community
{
    /// <summary>The community contact service built by its constructor over fakes of the services it takes.</summary>
    public class OutlookContactTests
    {
        // A mail-client contact put on a page is saved first; when the repository does not create it, no speed dial is added.
        [Fact]
        public async Task An_outlook_contact_that_is_not_created_gets_no_speed_dial()
        {
            var repository = Fake.Of<IContactsRepository>((name, _) => name == "AddContact" ? Task.FromResult(-1L) : null);
            var service = Fake.Build<CommunityContactService>(repository);
            var contact = new ContactInfo { FirstName = "Ann", LastName = "Lee", BusinessPhone = "2125550100", IsOutlook = true };

            await service.AddContactToPage(Fake.Of<IConnectionPage>(), new ContactInfoWrapper(contact, null, true));

            Assert.DoesNotContain(Fake.CallsOf(service.SpeedDialExtensionManagerFactory), c => c.Name == "AddSpeedDial");
        }
    }
}
