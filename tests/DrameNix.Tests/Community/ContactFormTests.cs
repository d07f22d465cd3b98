/*
 * Builds AddOrEditContactViewModel over fakes. They offer no share targets or selectable pages,
 * one outbound extension "200" and the user "ann", and each test supplies the contact service's
 * other answers. One test fails the save and checks that the form stays open with its fields; the
 * other sets a history contact and checks that its name survives loading.
 */
using System;
using System.Threading.Tasks;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Community;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Contracts.Pagination;
using DrameNix.Tests.Components;
using QuabeVia.Components.Community.Contacts;
using QuabeVia.Components.ExtensionAppearances;
using QuabeVia.Components.RequestInvitation;
using Xunit;

namespace DrameNix.Tests.Community
{
    /// <summary>The add or edit contact form built by its constructor over fakes of the services it takes.</summary>
    public class ContactFormTests
    {
        private static AddOrEditContactViewModel Form(Func<string, object[], object> contactService)
        {
            // get_ShareContactTargetsAvailable is always answered here, so a test's handler sees
            // only the other calls.
            return Fake.Build<AddOrEditContactViewModel>(
                Fake.Of<ICommunityContactService>((name, args) => name == "get_ShareContactTargetsAvailable" ? new IShareContactTarget[0] : contactService(name, args)),
                Fake.Of<IPaginationService>((name, _) => name == "GetSelectablePages" ? new IConnectionPage[0] : null),
                Fake.Of<ISpeedDialExtensionManagerFactory>((name, _) => name == "GetOutBoundExtensions" ? new[] { "200" } : null),
                Fake.Of<IUserInfoCacheService>((name, _) => name == "get_Value" ? new UserInfo { UserName = "ann" } : null));
        }

        // A new contact whose saving fails keeps the form open with what was typed.
        [Fact]
        public void A_failed_save_keeps_the_form_open()
        {
            // AddContact returns a task already faulted with a timeout, standing for a failed
            // save.
            var form = Form((name, _) => name == "AddContact" ? Task.FromException<bool>(new TimeoutException()) : null);
            var closed = false;
            form.OnClosed += _ => closed = true;
            // OnLoad comes before the fields are filled, since the first contact number row is
            // indexed after it.
            form.OnLoad();
            form.FirstName = "Ann";
            form.LastName = "Lee";
            form.ContactNumbers[0].PhoneType = PhoneNumberType.Work;
            form.ContactNumbers[0].PhoneNumber = "2125550100";
            form.SharedWith = ContactShareTarget.Nobody;

            form.SaveCommand.Execute(null);

            // OnClosed was not raised, so the form stayed open.
            Assert.False(closed);
            Assert.Equal("Ann", form.FirstName);
        }

        // A contact created from a call history entry opens with the entry's name.
        [Fact]
        public void A_contact_from_history_keeps_its_name()
        {
            var form = Form((_, _) => null);

            // The history contact is set before OnLoad, and loading keeps its names rather than
            // clearing them.
            form.SetHistoryContact(new ContactInfo { FirstName = "Ann", LastName = "Lee", BusinessPhone = "2125550100" });
            form.OnLoad();

            Assert.Equal("Ann", form.FirstName);
            Assert.Equal("Lee", form.LastName);
        }
    }
}
