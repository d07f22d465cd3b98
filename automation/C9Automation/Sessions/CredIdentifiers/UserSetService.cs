/*
 * Turns the user set chosen by UserSetPool into numbered trader credentials and answers lookups by
 * slot or by username. Construction blocks until the pool has a free set, then fetches each
 * account's firm and user from the back end once. Later lookups only search that cached list.
 */
using C9Automation.BackEnd;
using C9Automation.Configuration;
using C9Automation.TestFixtures;
using System;
using System.Collections.Generic;
using System.Linq;

namespace C9Automation.Sessions.CredIdentifiers
{

    public class UserSetService
    {
        public UserSetPool UserSetPool { get; set; }

        public UserSetType UserSetType { get; set; }

        List<TraderCredentials> Credentials { get; }

        public UserSetService() : this(ConfigurationService.UserSetType)
        { }

        public UserSetService(UserSetType userSetType)
        {
            this.UserSetType = userSetType;
            UserSetPool = new UserSetPool(UserSetType);
            Credentials = BuildTraderCredentials();
        }

        /// <summary>
        /// Throws when no credential holds this slot, e.g. asking for slot 4 when the set had three
        /// users.
        /// </summary>
        public TraderUser GetTraderUser(CredIdentifier credIdentifier)
        {
            TraderCredentials credential = Credentials.FirstOrDefault(cred => cred.CredIdentifier == credIdentifier);
            if (credential == null)
                throw new Exception("User not found in credentials");
            return credential.TraderUser;
        }

        /// <summary>
        /// Enum.TryParse accepts a member name or a numeric string, so "2" also parses; anything
        /// else raises an InvalidCastException that names the input.
        /// </summary>
        public CredIdentifier GetCredIdentifier(string credIdentifier)
        {
            if (Enum.TryParse(credIdentifier, out CredIdentifier parsedCredIdentifier))
                return parsedCredIdentifier;

            throw new InvalidCastException("credIdentifier could not be cast to type CredIdentifier : " + credIdentifier + " ");
        }

        public TraderUser GetUserByUsername(string username)
        {
            // Returns the first credential whose back-end username matches exactly, and throws
            // when there is none.
            TraderCredentials credential = Credentials.FirstOrDefault(cred => cred.TraderUser.Username == username);
            if (credential == null)
                throw new Exception("Username not found in credentials");
            return credential.TraderUser;
        }

        private List<TraderCredentials> BuildTraderCredentials()
        {
            UserSet userSet = UserSetPool.ValidUserSetOnTaskCompletion();
            var traderCredentials = new List<TraderCredentials>();

            var counter = 0;
            // Slots follow file order starting at 1 because of the pre-increment, so a set of
            // three users maps to CredIdentifier values 1, 2 and 3. The password from the user-set
            // file overwrites whatever the back end returned.
            foreach (User user in userSet.Users)
            {
                var firm = BackEndService.GetFirm(user.FirmId);
                var traderUser = BackEndService.GetUser(firm, user.Id);
                traderUser.Password = user.Password;
                var credential = new TraderCredentials
                {
                    CredIdentifier = (CredIdentifier)(++counter),
                    TraderUser = traderUser
                };
                traderCredentials.Add(credential);
            }
            return traderCredentials;
        }
    }
}
