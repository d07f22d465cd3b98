/*
 * Turns a contact key into the registered contact's back-end Id as a string.
 */
namespace C9Automation.TestFixtures
{
    public static class TraderContactsExtensions
    {
        public static string ToItemId(this TraderContacts contactRef)
        {
            return TestFixtureService.GetContact(contactRef).Id.ToString();
        }
    }
}
