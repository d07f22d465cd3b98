// Stands in for the ad hoc intercom user record as the directory sends it: the fields DynamicIntercomUser reads from it and writes to it.
using System.Collections.Generic;

namespace C9CallTypes.Intercom.Contracts.Services.UserService
{
    public class DynamicIntercomUserDto
    {
        public int Id { get; set; }

        public int UserId { get; set; }

        public string UserName { get; set; }

        public string Email { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string PhoneNumber { get; set; }

        public IList<string> GroupNames { get; set; }

        public DynamicIntercomUserStatus Status { get; set; }

        public bool IsSipDynamicUser { get; set; }

        public string DialPlanRegion { get; set; }

        public string DialPlan { get; set; }

        public string SbcIp { get; set; }

        public string SbcAddress { get; set; }

        public string SocketId { get; set; }

        public string UserVersion { get; set; }
    }
}
