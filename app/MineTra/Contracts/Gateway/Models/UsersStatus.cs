// Stands in for UsersStatus, which no part holds: one user's entry in the gateway's users status
// reply (UsersStatusEvent), as the dynamic intercom user services read it.
namespace MineTra.Contracts.Gateway.Models
{
    public class UsersStatus
    {
        public string UserId { get; set; }
        public string Data { get; set; }
    }
}
