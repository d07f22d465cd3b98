/*
 * Classifies integer SIP status codes, keeping busy apart from other failures, and turns them into
 * user-facing failure messages.
 */
namespace C9CallTypes.CloudDialTone.Utility
{
  public static class SipErrorCodeExtensions
  {
    /// <summary>
    /// Codes 400–699 count as errors except 486, which IsBusyCode reports separately.
    /// </summary>
    public static bool IsErrorCode(this int statusCode)
    {
      return (statusCode >= 400 && statusCode != 486 && statusCode < 700);
    }

    public static bool IsBusyCode(this int statusCode)
    {
      return (statusCode == 486);
    }

    /// <summary>
    /// For example, (503, "Service Unavailable") gives "Outgoing call failed - Service Unavailable
    /// (503)". Codes outside 400–699 get generic text, or a fixed retry message when the status
    /// message is empty.
    /// </summary>
    public static string ToDisplayMessage(this int statusCode, string statusMessage)
    {
      if (statusCode >= 400 && statusCode < 600)
      {
        return $"Outgoing call failed - {statusMessage} ({statusCode})";
      }
      else if (statusCode >= 600 && statusCode < 700)
      {
        return $"Global Failure - {statusMessage} ({statusCode})";
      }
      else
      {
        return !string.IsNullOrEmpty(statusMessage) ? $"Call failed - {statusMessage} ({statusCode})" : "Call failed. Unable to establish call, please retry.";
      }
    }
  }
}
