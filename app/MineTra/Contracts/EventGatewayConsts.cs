/*
 * Single-bit masks for a 64-bit flag word: each constant is a distinct power of two, combined with
 * | and tested with (flags & mask) != 0. For example, a word of 5 has kEnableRtpExtensionMask and
 * kEnableSSLLoadSystemCAMask set and nothing else. The members are static fields rather than
 * const, so they are read at run time and cannot serve as case labels or attribute arguments.
 */
namespace MineTra.Contracts
{
  public static class EventGatewayConsts
  {
    /// <summary>
    /// Bit 0; bit 1 (value 2) has no constant here, so the next mask starts at bit 2.
    /// </summary>
    public static ulong kEnableRtpExtensionMask = 1UL;
    public static ulong kEnableSSLLoadSystemCAMask = 4UL;
    public static ulong kEnableSSLIgnoreBadHostNameMask = 8UL;
    public static ulong kEnablePrivateIpFilterMask = 16UL;
    public static ulong kEnableLowLatancyLocalAudioMask = 32UL;
    public static ulong kDisableChannelAgcForCloseFieldMask = 64UL;
    public static ulong kEnableChannelizedRecordingMask = 128UL;
    public static ulong kEnableRecordingForHootListenerMask = 256UL;
    public static ulong kEnableCrashDumpMask = 512UL;
    public static ulong kEnableCrashDumpGuiMask = 1024UL;
    public static ulong kIgnoreSoftwareNetworkAdapterMask = 2048UL;
    public static ulong kEnableSoReconnectMask = 4096UL;
    public static ulong kEnableRingdownSoOptimzeMask = 8192UL;
    public static ulong kHideNeighborActivityMask = 16384UL;
    public static ulong kEnableFirmLineMask = 32768UL;
    public static ulong kEnable256GCMMask = 65536UL;
    public static ulong kEnableDTLSMask = 131072UL;
    public static ulong kEnableRelayOptimizeMask = 262144UL;
    public static ulong kEnableAggressiveJitterBufferMask = 524288UL;
    public static ulong kEnableGlobalMuteByGroupIDMask = 1048576UL;
    public static ulong kEnableForceWebsocketMask = 2097152UL;
    public static ulong kEnableVADForConferenceMask = 4194304UL;
    public static ulong kEnableSfuMask = 8388608UL;
    public static ulong kRequireRtcpMuxMask = 16777216UL;
    public static ulong kDisableDiffFirmLocalTransMask = 33554432UL;
    public static ulong kEnableShoutdownSoOptimzeMask = 67108864UL;
    public static ulong kEnableAutoConnectMask = 134217728UL;
    public static ulong kEnableSecureTurnInCitrixMask = 268435456UL;
    public static ulong kEnableAudioLevelExtForSfu = 536870912UL;
    public static ulong kEnableFastDeviceFailureReportMask = 1073741824UL;
    /// <summary>
    /// Bit 31, the highest that still fits in a 32-bit unsigned value; masks from here on need the
    /// full ulong.
    /// </summary>
    public static ulong kDisableNeighborOnHandset = 2147483648UL;
    /// <summary>
    /// Bit 32; bit 33 (value 8589934592) has no constant, so the next mask is bit 34.
    /// </summary>
    public static ulong kDisableVADInRecording = 4294967296UL;
    public static ulong kMuteAudioBeforeConnected = 17179869184UL;
    public static ulong kEnableFileIOLogging = 34359738368UL;
    public static ulong kEnableDataChannelSignalSD = 68719476736UL;
    public static ulong kEnableTurnTlsCertVerifier = 137438953472UL;
    /// <summary>
    /// Bit 38, the highest mask defined.
    /// </summary>
    public static ulong kEnableNeighborMuteMask = 274877906944UL;
  }
}
