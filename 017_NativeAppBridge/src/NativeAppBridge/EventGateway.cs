/*
 * Wraps a native object reached through nativeCode_ and exposes its audio, tone, network,
 * recording and logging settings as managed methods. Nearly every method passes nativeCode_ and
 * its own arguments to a Module1 function, casting enums to the native enum types. It returns the
 * native int or bool unchanged and then calls GC.KeepAlive(this). Managed subscribers register
 * through OnEvent and are invoked by raise_OnEvent. A block of UInt64 bit constants names options
 * as separate bits. Dispose and DisposeNative both end in cyc().
 */
using System;
using System.Runtime.InteropServices;

namespace NativeAppBridge
{
	public partial class EventGateway: IDisposable
	{
		/// <summary>
		/// Native pointer handed as the first argument to each Module1 call below; nothing in this
		/// file assigns it.
		/// </summary>
		private unsafe NativeCode* nativeCode_;
		private unsafe INativeListener* nativeListener_;

		public unsafe int StartAudioEngine([MarshalAs(UnmanagedType.U1)] bool enableAudioDeviceRedirect, C9AudioDriverType driver)
		{
			// The cast to c9common.C9AudioDriver converts by numeric value, so the members of
			// C9AudioDriverType must keep the same numbers as the native enum.
			int __ret = Module1.ctf(nativeCode_, enableAudioDeviceRedirect, (c9common.C9AudioDriver)driver);
			// Keeps this object reachable until the native call has returned, so the collector
			// cannot finalize or reclaim it while nativeCode_ is still in use; the same call
			// follows every native call below.
			GC.KeepAlive(this);
			return __ret;
		}
  
		/// <summary>
		/// Fills in 16000 for the third argument of the three-argument ConnectToMultipleCh and
		/// returns that overload's result unchanged.
		/// </summary>
		public int ConnectToMultipleCh(String[] vcnames, [MarshalAs(UnmanagedType.U1)] bool pushtotalk)
		{
			return ConnectToMultipleCh(vcnames, pushtotalk, 16000);
		}

		/// <summary>
		/// All six integers go through in the same order; none is range-checked on the managed side
		/// before the native call.
		/// </summary>
		public unsafe int PlayTone(int dtmfEvent, int freq, int levelq15, int duration, int direction, int device)
		{
			int __ret = Module1.ctr(nativeCode_, dtmfEvent, freq, levelq15, duration, direction, device);
			GC.KeepAlive(this);
			return __ret;
		}

		public unsafe int SetLocalMonitor([MarshalAs(UnmanagedType.U1)] bool enable, int device)
		{
			int __ret = Module1.cul(nativeCode_, enable, device);
			GC.KeepAlive(this);
			return __ret;
		}

		public unsafe int IsRemoteDesktop([MarshalAs(UnmanagedType.U1)] bool state)
		{
			int __ret = Module1.ctz(nativeCode_, state);
			GC.KeepAlive(this);
			return __ret;
		}

		public unsafe int SetMicVolume(int volume, int device)
		{
			int __ret = Module1.cua(nativeCode_, volume, device);
			GC.KeepAlive(this);
			return __ret;
		}

		public unsafe int GetMicVolume(int device)
		{
			int __ret = Module1.cub(nativeCode_, device);
			GC.KeepAlive(this);
			return __ret;
		}

		public unsafe int SetSystemMicInputMute([MarshalAs(UnmanagedType.U1)] bool mute, int device)
		{
			int __ret = Module1.cuc(nativeCode_, mute, device);
			GC.KeepAlive(this);
			return __ret;
		}

		/// <summary>
		/// Get and set both take useHardwareVolume, so a value read back should use the same flag
		/// it was written with to refer to the same control.
		/// </summary>
		public unsafe int SetSpeakerVolume(int volume, int device, [MarshalAs(UnmanagedType.U1)] bool useHardwareVolume)
		{
			int __ret = Module1.cud(nativeCode_, volume, device, useHardwareVolume);
			GC.KeepAlive(this);
			return __ret;
		}
		public unsafe int GetSpeakerVolume(int device, [MarshalAs(UnmanagedType.U1)] bool useHardwareVolume)
		{
			int __ret = Module1.cue(nativeCode_, device, useHardwareVolume);
			GC.KeepAlive(this);
			return __ret;
		}
  
		public unsafe int GetRecordThreadCount(int device)
		{
			int __ret = Module1.cuf(nativeCode_, device);
			GC.KeepAlive(this);
			return __ret;
		}
  
		public unsafe int GetPlaybackThreadCount(int device)
		{
			int __ret = Module1.cug(nativeCode_, device);
			GC.KeepAlive(this);
			return __ret;
		}
		
		public unsafe int StopPlayFileLocally(int device, int handler)
		{
			int __ret = Module1.cuq(nativeCode_, device, handler);
			GC.KeepAlive(this);
			return __ret;
		}
		
		public unsafe int StopPlayFileLocallyEx(int handler)
		{
			int __ret = Module1.cus(nativeCode_, handler);
			GC.KeepAlive(this);
			return __ret;
		}

		public unsafe int SetExtraMicGain([MarshalAs(UnmanagedType.U1)] bool enable, float value, int device)
		{
			int __ret = Module1.cut(nativeCode_, enable, value, device);
			GC.KeepAlive(this);
			return __ret;
		}

		public unsafe int PlayWizardAudioClip([MarshalAs(UnmanagedType.U1)] bool enable, int device)
		{
			int __ret = Module1.cuu(nativeCode_, enable, device);
			GC.KeepAlive(this);
			return __ret;
		}

		public unsafe int AddLocalUserId(int id, int atten_dB)
		{
			int __ret = Module1.cva(nativeCode_, id, atten_dB);
			GC.KeepAlive(this);
			return __ret;
		}

		public unsafe int SetUDPPortRange(int min_port, int max_port)
		{
			int __ret = Module1.cvl(nativeCode_, min_port, max_port);
			GC.KeepAlive(this);
			return __ret;
		}

		/// <summary>
		/// C9DumpType is cast to webrtc.dump_type by numeric value; unlike most methods here it
		/// returns nothing to the caller.
		/// </summary>
		public unsafe void SetDump([MarshalAs(UnmanagedType.U1)] bool enable, C9DumpType type)
		{
			Module1.cvs(nativeCode_, enable, (webrtc.dump_type)type);
			GC.KeepAlive(this);
		}

		public unsafe int GetAudioInputLevel(int device)
		{
			int __ret = Module1.ctx(nativeCode_, device);
			GC.KeepAlive(this);
			return __ret;
		}

		public unsafe int GetAudioOutputLevel(int device)
		{
			int __ret = Module1.cty(nativeCode_, device);
			GC.KeepAlive(this);
			return __ret;
		}

		public delegate void DotNetEventHandler(DotNetEventArg arg);

		/// <summary>
		/// Backing field for OnEvent; it is null while no subscriber is registered.
		/// </summary>
		private DotNetEventHandler onEvent_;
		public event DotNetEventHandler OnEvent
		{
			// Synchronized makes add and remove lock on this instance, so two concurrent
			// subscriptions cannot overwrite each other's Delegate.Combine result; Combine and
			// Remove build a new delegate rather than altering the old one.
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				onEvent_ = (DotNetEventHandler)Delegate.Combine(onEvent_, value);
			}
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				onEvent_ = (DotNetEventHandler)Delegate.Remove(onEvent_, value);
			}
		}
		[System.Runtime.CompilerServices.SpecialName]
		protected void raise_OnEvent(DotNetEventArg arg)
		{
			// Reads the field into a local first, so a concurrent remove that sets onEvent_ to
			// null between the check and the call cannot cause a NullReferenceException. Handlers
			// run synchronously on the caller's thread, and an exception from one stops the rest
			// of the invocation list.
			DotNetEventHandler handler = onEvent_;
			if (handler != null)
			{
				handler(arg);
			}
		}

		/// <summary>
		/// Each constant is one distinct bit, from 1 (bit 0) up to 4294967296 (bit 32), so several
		/// can be OR-ed into a single UInt64 without overlap; bit 32 does not fit a 32-bit integer,
		/// so the fields have to be 64-bit.
		/// </summary>
		public static UInt64 kEnableRtpExtensionMask = 1;
		public static UInt64 kEnableSSLLoadSystemCAMask = 4;
		public static UInt64 kEnableSSLIgnoreBadHostNameMask = 8;
		public static UInt64 kEnablePrivateIpFilterMask = 16;
		public static UInt64 kEnableLowLatancyLocalAudioMask = 32;
		public static UInt64 kDisableChannelAgcForCloseFieldMask = 64;
		public static UInt64 kEnableChannelizedRecordingMask = 128;
		public static UInt64 kEnableRecordingForHootListenerMask = 256;
		public static UInt64 kEnableCrashDumpMask = 512;
		public static UInt64 kEnableCrashDumpGuiMask = 1024;
		public static UInt64 kIgnoreSoftwareNetworkAdapterMask = 2048;
		public static UInt64 kEnableSoReconnectMask = 4096;
		public static UInt64 kEnableRingdownSoOptimzeMask = 8192;
		public static UInt64 kHideNeighborActivityMask = 16384;
		public static UInt64 kEnableFirmLineMask = 32768;
		public static UInt64 kEnable256GCMMask = 65536;
		public static UInt64 kEnableDTLSMask = 131072;
		public static UInt64 kEnableRelayOptimizeMask = 262144;
		public static UInt64 kEnableAggressiveJitterBufferMask = 524288;
		public static UInt64 kEnableGlobalMuteByGroupIDMask = 1048576;
		public static UInt64 kEnableForceWebsocketMask = 2097152;
		public static UInt64 kEnableVADForConferenceMask = 4194304;
		public static UInt64 kEnableSfuMask = 8388608;
		public static UInt64 kRequireRtcpMuxMask = 16777216;
		public static UInt64 kDisableDiffFirmLocalTransMask = 33554432;
		public static UInt64 kEnableShoutdownSoOptimzeMask = 67108864;
		public static UInt64 kEnableAutoConnectMask = 134217728;
		public static UInt64 kEnableSecureTurnInCitrixMask = 268435456;
		public static UInt64 kEnableAudioLevelExtForSfu = 536870912;
		public static UInt64 kEnableFastDeviceFailureReportMask = 1073741824;
		public static UInt64 kDisableNeighborOnHandset = 2147483648;
		public static UInt64 kDisableVADInRecording = 4294967296;

		/// <summary>
		/// Runs the same cyc() call that Dispose(bool) makes.
		/// </summary>
		private void DisposeNative()
		{
			cyc();
		}

		public unsafe int SetWebsocketHeartbeatSec(int timeSec)
		{
			int __ret = Module1.cvv(nativeCode_, timeSec);
			GC.KeepAlive(this);
			return __ret;
		}

		/// <summary>
		/// AudioDeviceTarget is passed as its int value; server_time_ms stays a 64-bit long all the
		/// way to the native call.
		/// </summary>
		public unsafe int StartBeepToneService(int duration, int frequency, int level_dbm, int interval, long server_time_ms, AudioDeviceTarget audioDevice, [MarshalAs(UnmanagedType.U1)] bool record_only)
		{
			int __ret = Module1.cvw(nativeCode_, duration, frequency, level_dbm, interval, server_time_ms, (int)audioDevice, record_only);
			GC.KeepAlive(this);
			return __ret;
		}

		public unsafe int StopBeepToneService(AudioDeviceTarget audioDevice)
		{
			int __ret = Module1.cvx(nativeCode_, (int)audioDevice);
			GC.KeepAlive(this);
			return __ret;
		}

		public unsafe int EnableBeepTone(int level_dbm, [MarshalAs(UnmanagedType.U1)] bool enable_local_beep, int type_mask)
		{
			int __ret = Module1.cwa(nativeCode_, level_dbm, enable_local_beep, type_mask);
			GC.KeepAlive(this);
			return __ret;
		}

		public unsafe int UpdateNTPTime(long server_time_ms)
		{
			int __ret = Module1.cwb(nativeCode_, server_time_ms);
			GC.KeepAlive(this);
			return __ret;
		}

		public unsafe int SetFirmLineDefaultAudioDevice(int device)
		{
			int __ret = Module1.cwc(nativeCode_, device);
			GC.KeepAlive(this);
			return __ret;
		}

		public unsafe int SetWebsocketTimeout(int duration)
		{
			int __ret = Module1.cwe(nativeCode_, duration);
			GC.KeepAlive(this);
			return __ret;
		}

		public unsafe int SetRecordingRotation([MarshalAs(UnmanagedType.U1)] bool enable, int interval)
		{
			int __ret = Module1.cwf(nativeCode_, enable, interval);
			GC.KeepAlive(this);
			return __ret;
		}

		public unsafe int SetJitterCapacity(C9JitterCapacity capacity)
		{
			// Converted by numeric value, so C9JitterCapacity must mirror c9common.JitterCapacity
			// member for member.
			int __ret = Module1.cwg(nativeCode_, (c9common.JitterCapacity)capacity);
			GC.KeepAlive(this);
			return __ret;
		}

		public unsafe void MakeCrashDumpFile()
		{
			Module1.cwi(nativeCode_);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The U1 attributes mark both the bool parameter and the bool result as one-byte values
		/// when marshalled.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool GetExclusiveMode([MarshalAs(UnmanagedType.U1)] bool is_playback, AudioDeviceTarget device)
		{
			bool __ret = Module1.cwl(nativeCode_, is_playback, (int)device);
			GC.KeepAlive(this);
			return __ret;
		}

		public unsafe int ConfigureQosService(int interval, int max_reconnect, [MarshalAs(UnmanagedType.U1)] bool enable_discard_detection)
		{
			int __ret = Module1.cwm(nativeCode_, interval, max_reconnect, enable_discard_detection);
			GC.KeepAlive(this);
			return __ret;
		}

		public unsafe void StartLogRotation(int fileSizeLimitKB, int rotationTimeHr, int storeTimeDay)
		{
			Module1.cvo(nativeCode_, fileSizeLimitKB, rotationTimeHr, storeTimeDay);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The whole 64-bit value is passed unchanged; for example kEnableDTLSMask | kEnableSfuMask
		/// gives 131072 + 8388608 = 8519680.
		/// </summary>
		public unsafe int SetPreConfigurationFlag(UInt64 flag)
		{
			int __ret = Module1.cwu(nativeCode_, flag);
			GC.KeepAlive(this);
			return __ret;
		}

		public unsafe void SetAudioRecordingSampleRate(int sampleRate)
		{
			Module1.cwy(nativeCode_, sampleRate);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Calls cyc() whether disposing is true or false, so callers passing false run exactly the
		/// same code as Dispose().
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			cyc();
		}
		/// <summary>
		/// Runs Dispose(true) and then GC.SuppressFinalize, so no finalizer runs for this object
		/// after cleanup has already been done.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
