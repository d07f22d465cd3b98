/*
 * Two cloud hub latching states: momentary and latching.
 */
namespace C9Automation.BackEndApis.Domain.CloudHub
{
  public enum LatchingStatus
  {
    Momentary,

    Latching
  }
}
