/*
 * Plain data record for one configured intercom button: the target's dial plan and SBC address,
 * the target user's name fields, the owner, and display settings. SipDynamicIntercomSpeedDialModel
 * reads userId, the name fields, dialPlan, sbcAddress, appearanceId, label and latching from it in
 * its constructor.
 */
using System;
using C9CallTypes.Intercom;

namespace C9CallTypes.Intercom.Contracts.Services
{
    public class SipDynamicIntercomStaticButton
    {
        public int objectVersion { get; set; }
        public int id { get; set; }
        public int userId { get; set; }
        public int regionId { get; set; }
        public string dialPlan { get; set; }
        public int systemTypeId { get; set; }
        public bool enabled { get; set; }
        public DateTime createdOn { get; set; }
        public DateTime lastUpdatedOn { get; set; }
        public string sbcAddress { get; set; }
        public int buttonOwnerUserId { get; set; }
        public string label { get; set; }
        public int appearanceId { get; set; }
        public bool latching { get; set; }
        public int expectedVersion { get; set; }
        public string dialPlanTargetUserName { get; set; }
        public string dialPlanUserFirstName { get; set; }
        public string dialPlanUserLastName { get; set; }
    }
}
