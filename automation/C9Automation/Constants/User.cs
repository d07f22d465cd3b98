/*
 * Plain holder for a username, a full name and a password.
 */
namespace C9Automation.Constants
{ 
    public class User
    {
        public string Username { get; set; }
        public string FullName { get; set; }
        public string Password { get; set; }
       
    }
}
