/*
 * Speaker slots are numbered 1 to 3 with no zero member, so default(SpeakerType) matches no named
 * slot. Conferences are unsupervised or supervised.
 */
namespace C9Automation.TestFixtures
{
  public enum SpeakerType
  {
    LeftHandset = 1,
    Microphone = 2,
    RightHandset = 3
  }

  public enum ConferenceType
  {
    Unsupervised,
    Supervised,
  }
}
