/*
 * Pairs a CredIdentifier slot with the TraderUser that UserSetService assigned to it.
 */
using C9Automation.TestFixtures;

namespace C9Automation.Sessions.CredIdentifiers
{
    public class TraderCredentials
    {
        public CredIdentifier CredIdentifier { get; set; }
        public TraderUser TraderUser { get; set; }
    }
}
