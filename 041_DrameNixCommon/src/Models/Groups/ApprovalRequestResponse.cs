/*
 * Response holder carrying only a Status string; no status values are defined here.
 */
namespace DrameNix.Common.Models.Groups
{
    public class ApprovalRequestResponse
    {
        public string Status { get; set; }
    }
}
