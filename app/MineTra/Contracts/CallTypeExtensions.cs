/*
 * Turns CallType values, nullable or not, into display names, returning "Unknown" for null and for
 * any value not listed.
 */
namespace MineTra.Contracts
{
  public static class CallTypeExtensions
  {
    /// <summary>
    /// A null call type returns "Unknown" without reaching the switch.
    /// </summary>
    public static string ToStringExt(this CallType? callType)
    {
      if (callType == null) return "Unknown";
      return callType.Value.ToStringExt();
    }

    /// <summary>
    /// Several names differ from the enum member: Pbx gives "PBX", NonMulticastHoot gives "Hoot",
    /// TvAudio gives "TVAudio" and BoxOnCloudDialTone gives "BoxonCloudDialTone", so callers
    /// comparing these strings must use the returned spelling.
    /// </summary>
    public static string ToStringExt(this CallType callType)
    {
      switch (callType)
      {
        case CallType.None:
          return "None";

        // ReSharper disable once StringLiteralTypo
        case CallType.ShoutDown:
          return "ShoutDown";

        // ReSharper disable once StringLiteralTypo
        case CallType.RingDown:
          return "RingDown";

        case CallType.Pbx:
          return "PBX";
        case CallType.Intercom:
          return "Intercom";

        // ReSharper disable once StringLiteralTypo
        case CallType.NonMulticastHoot:
          return "Hoot";

        case CallType.Group:
          return "Group";

        // ReSharper disable once StringLiteralTypo
        case CallType.AudioBroadcast:
          return "AudioBroadcast";

        case CallType.CloudDialTone:
          return "CloudDialTone";

        // ReSharper disable once StringLiteralTypo
        case CallType.TvAudio:
          return "TVAudio";

        case CallType.BoxOnCloudDialTone:
          return "BoxonCloudDialTone";

        // ReSharper disable once RedundantCaseLabel
        case CallType.Unknown:
        default:
          return "Unknown";
      }
    }
  }
}
