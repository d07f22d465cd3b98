/*
 * Plain data record for a user's SIP dynamic intercom dial plan: ids, region, dial plan string,
 * SBC address, enabled flag, timestamps and version fields, with no behavior of its own.
 */
using System;

namespace C9CallTypes.Intercom.Contracts.Services
{
    public class SipDynamicIntercomDialPlanDto
    {
        public int objectVersion { get; set; }
        public int firmId { get; set; }
        public int userId { get; set; }
        public int id { get; set; }
        public int regionId { get; set; }
        public string dialPlan { get; set; }
        public int systemTypeId { get; set; }
        public bool enabled { get; set; }
        public DateTime createdOn { get; set; }
        public DateTime lastUpdatedOn { get; set; }
        public string sbcAddress { get; set; }
        public int expectedVersion { get; set; }
    }
}
