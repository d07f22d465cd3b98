/*
 * Voice recording modes: always on, or on or off at the start.
 */
namespace C9Automation.BackEndApis.Domain.User
{
  public enum VoiceRecordingOption
  {
    AlwaysOn,

    InitiallyOn,

    InitiallyOff
  }
}
