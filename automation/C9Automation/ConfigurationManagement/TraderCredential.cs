/*
 * A trader login whose identifier is derived from the last character of its username.
 */
using System.Linq;

using CredIdentifier = C9Automation.Sessions.CredIdentifiers.CredIdentifier;

namespace C9Automation.ConfigurationManagement
{
    public class TraderCredential : ITraderCredentials
    {
        private int _userIndex;
        private string _username;
        private CredIdentifier _identifier;

        public int FirmId { get; set; }
        public CredIdentifier InstanceIdentifier
        {
            get => _identifier;
            set => _identifier = value;
        }

        public string Username
        {
            get => _username;
            set
            {
                _username = value;
                // For jdoe3, the last character parses to 3 and the identifier becomes Trader3. A
                // non-digit last character leaves the index at 0, and when the resulting name is
                // not a CredIdentifier member, the identifier becomes the enum default. An empty
                // username throws from Last().
                int.TryParse(_username.Last().ToString(), out _userIndex);
                System.Enum.TryParse($"Trader{_userIndex}", out _identifier);
            }
        }

        public string Password { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string FullName => FirstName + " " + LastName;
    }
}
