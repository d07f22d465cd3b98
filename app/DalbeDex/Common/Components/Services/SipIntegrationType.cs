using Google.Protobuf.Reflection;

namespace DalbeDex.Common.Components.Services
{
  /// <summary>
  /// Represents types of sip intergration.
  /// </summary>
  public enum SipIntegrationType
  {
    /// <summary>
    /// No SIP integration is in use.
    /// </summary>
    None,
    Standard,
    /// <summary>
    /// Cisco SIP integration, which has its own processor and transfer handling.
    /// </summary>
    Cisco
  }
}
