/*
 * Checks that the contact-sharing filters and the share-target values read with the same labels,
 * and that Selected includes both the Group and Individual flags.
 */
using System.Linq;
using QuabeVia.Components.Community.Contacts;
using Xunit;

namespace DrameNix.Tests.Contacts
{
    public class ContactShareTargetTests
    {
        [Fact]
        public void TheFiltersAndTheEditViewsSharingModesReadAsTheSameTargets()
        {
            // The filters' labels are compared in a fixed order, so reordering the filter list
            // fails this test.
            Assert.Equal(new[] { "Only Me", "Groups", "Individuals", "Entire Firm" },
                ContactShareTargetExtensions.ContactsFilters.Select(t => t.ToStringExt()).ToArray());

            Assert.Equal("Only Me", ContactShareTarget.Nobody.ToStringExt());
            Assert.Equal("Entire Firm", ContactShareTarget.AllFirmUsers.ToStringExt());
            Assert.Equal("Groups And Individuals", ContactShareTarget.SpecifiedUsersAndGroups.ToStringExt());
            Assert.True(ContactShareTarget.Selected.HasFlag(ContactShareTarget.Group)
                        && ContactShareTarget.Selected.HasFlag(ContactShareTarget.Individual));
        }
    }
}
