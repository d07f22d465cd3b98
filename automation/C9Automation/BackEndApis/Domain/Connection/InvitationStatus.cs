/*
 * The three states of a connection invitation: invited, accepted or rejected.
 */
namespace C9Automation.BackEndApis.Domain.Connection
{
  public enum InvitationStatus
  {
    Invited,

    Accepted,

    Rejected
  }
}
