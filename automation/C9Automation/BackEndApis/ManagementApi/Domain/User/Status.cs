/*
 * Status values from DEFAULT through PARTIAL_FAILURE, fixed to 0 to 3.
 */
namespace C9Automation.BackEndApis.ManagementApi.Domain.User
{
  public enum Status
  {
    DEFAULT = 0,

    SUCCESS = 1,

    FAILURE = 2,

    PARTIAL_FAILURE = 3
  }
}
