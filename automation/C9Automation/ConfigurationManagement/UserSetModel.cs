/*
 * Models the user-set JSON as dictionaries keyed by environment and by test type that hold user
 * sets. Each set is made of user collections, and the users in a collection share one firm id and
 * one password.
 */
using System.Collections.Generic;

namespace C9Automation.ConfigurationManagement
{
    public class UserSetByTestType
    {
        public Dictionary<string, List<IUserSet>> UserSetsPerType { get; set; }
    }

    public class UserSet : IUserSet
    {
        public string Identifier { get; set; }
        public List<UserCollection> UserCollection { get; set; }
    }

    public class UserCredentials : IUserCredentials
    {
        public Dictionary<string, UserSetByTestType> UserSetsPerEnv { get; set; }
    }

    public class UserCollection : IUserCollection
    {
        public int FirmId { get; set; }
        public string Password { get; set; }
        public List<User> Users { get; set; }
    }

    public class User : IUser
    {
        public string Username { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }
}
