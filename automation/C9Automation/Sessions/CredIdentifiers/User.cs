/*
 * One account entry as bound from the user-set JSON file, identified by firm id and user id.
 */
namespace C9Automation.Sessions.CredIdentifiers
{
    public class User
    {
        public long FirmId { get; set; }
        public long Id { get; set; }
        public string Password { get; set; }
        public string Username { get; set; }
    }
}
