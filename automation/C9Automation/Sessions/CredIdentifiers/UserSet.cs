/*
 * A named group of accounts from the user-set file; IsAvailable reports it free only when the back
 * end shows none of its users logged in.
 */
using C9Automation.BackEnd;
using System.Collections.Generic;
using System.Linq;

namespace C9Automation.Sessions.CredIdentifiers
{
    public class UserSet
    {
        public string Identifier { get; set; }
        public List<User> Users { get; set; }

        public bool IsAvailable()
        {
            // Asks the back end once per distinct firm, e.g. users in firms 7, 7 and 9 give two
            // calls, and the first firm with a logged-in user ends the check with false.
            foreach (long firmId in Users.Select(user => user.FirmId).Distinct())
            {
                var users = Users.Where(user => user.FirmId == firmId).Select(user => user.Id).ToList();
                if (BackEndService.IsAnyUserLoggedIn(firmId, users))
                    return false;
            }
            return true;
        }
    }
}
