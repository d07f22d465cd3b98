/*
 * Carries a WebRtcEngineDevice together with a free-text details string; the constructor sets
 * both, and both stay publicly settable afterwards.
 */
using MineTra.Contracts;

namespace DrameNix.Common.Components.Gateway
{
    public class AudioDeviceStateChange
    {
      public WebRtcEngineDevice Device { get; set; }
      public string Details { get; set; }

      public AudioDeviceStateChange(WebRtcEngineDevice device, string details)
      {
        Device = device;
        Details = details;
      }
    }
}
