/*
 * Plain data holders for a subscription item, a media report acknowledgment and proxy settings;
 * ProxyInfo is the only one with behavior, setting defaults in its constructor and supporting
 * cloning.
 */
using System;
using System.Security;

namespace MineTra.Contracts
{
    public class SubscribeItem
    {
        public string C9Ref { get; set; }
        public int ButtonGroupId { get; set; }
        public string DialNum { get; set; }
        public int Volume { get; set; }
        public bool EnableAudioHistory { get; set; }
    }

    public class MediaReportAck : IMediaReportAck
    {
        public ulong AudioLvL1 { get; set; }
        public ulong AudioLvL2 { get; set; }
        public ulong AudioLvL3 { get; set; }
        public ulong DeviceLvL1 { get; set; }
        public ulong DeviceLvL2 { get; set; }
        public ulong DeviceLvL3 { get; set; }
        public ulong Ts { get; set; }
        public int Cpu { get; set; }
        public int Mem { get; set; }
        public int Rtt { get; set; }
    }

    public class ProxyInfo : ICloneable
    {
      /// <summary>
      /// Starts with proxying off, port 80, empty strings and an empty SecureString;
      /// EnableProxyCredentials and the C9 media RPC proxy fields keep their type defaults of
      /// false, null and 0.
      /// </summary>
      public ProxyInfo()
      {
        EnableAutoProxyDetection = false;
        EnableProxy = false;
        ProxyAddress = "";
        ProxyPort = 80;
        ProxyUserName = "";
        ProxyUserPassword = new SecureString();
      }

      public string ProxyUserName { get; set; }
      public SecureString ProxyUserPassword { get; set; }
      public bool EnableAutoProxyDetection { get; set; }
      public bool EnableProxy { get; set; }
      public string ProxyAddress { get; set; }
      public int ProxyPort { get; set; }

      public bool EnableProxyCredentials { get; set; }

      public bool EnableC9MediaRpcProxy { get; set; }
      public string C9MediaRpcProxyAddress { get; set; }
      public int C9MediaRpcProxyPort { get; set; }

      /// <summary>
      /// MemberwiseClone copies references, so the clone and the original share one SecureString,
      /// and a change made to that password through either one is seen by both.
      /// </summary>
      public Object Clone()
      {
        // shallow copy
        return MemberwiseClone();
      }
    }
}
