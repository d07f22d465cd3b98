// Stands in for Talker, which no part holds: a user who can talk on a hoot, as the gateway's hoot
// model lists it and the hoot buttons read and fill it.
namespace MineTra.Contracts.Gateway.Models
{
    public class Talker
    {
        public string UserId { get; set; }
        public string UserName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public bool IsActive { get; set; }
    }
}
