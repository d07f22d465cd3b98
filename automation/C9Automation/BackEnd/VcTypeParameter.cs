/*
 * Lists five internal type options: dial tone, ring down, shout down, intercom and large hoot.
 */
namespace C9Automation.BackEnd
{
  internal enum VcTypeParameter
  {
    DialTone,
    RingDown,
    ShoutDown,
    Intercom,
    LargeHoot
  }
}
