/*
 * Wraps a native audio and signalling engine in one disposable .NET class. The constructor creates
 * a native handle, copies a two-entry callback table into unmanaged memory and registers its
 * address with the engine. Dispose destroys the handle before it frees that table. Most public
 * methods convert their managed arguments and forward them, with the stored handle, to one
 * P/Invoke entry point: enums become ints, dictionaries become parallel or struct arrays, and
 * string arrays become blocks of UTF-8 pointers. Most of them return the native result unchanged.
 * Native events come back through NativeOnEvent, which wraps the two decoded strings and raises
 * OnEvent. Every call depends on the handle set at construction, and after Dispose each method
 * passes a zero handle.
 */
namespace MineTra.Components.NativeAppBridge {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;
    using MineTra.Contracts;
    using MineTra.Contracts.Gateway.Models;

    /// <summary>
    /// Owns one native engine instance for its whole lifetime. The three fields below hold the
    /// engine handle, the unmanaged copy of the listener table and the managed copy of that table,
    /// and the constructor sets all three together.
    /// </summary>
    internal class EventGateway : IDisposable {
        /// <summary>
        /// Handle returned by NativeApiCreate and passed as the first argument of every native
        /// call. Dispose resets it to zero, and that zero test is what stops NativeApiDestroy from
        /// running a second time.
        /// </summary>
        IntPtr _native = IntPtr.Zero;
        /// <summary>
        /// Unmanaged block that holds the marshaled NativeApiEventHandler whose address went to
        /// NativeApiRegisterListener. It is zero before construction finishes and zero again once
        /// Dispose has freed it.
        /// </summary>
        IntPtr _callback = IntPtr.Zero;
        /// <summary>
        /// Managed twin of the unmanaged listener table. It is never cleared, not even by Dispose,
        /// so both delegates stay referenced for as long as this object exists.
        /// </summary>
        NativeApiEventHandler _callbackDelegate;

        /// <summary>
        /// Library name shared by every DllImport in the class. Changing it changes which native
        /// binary all entry points bind to, since the loader resolves this one name for all of
        /// them.
        /// </summary>
        const string DllName = "NativeAppBridge";

        #region loapi.h
        /// <summary>
        /// logdir is sent as UTF-8 so that non-ASCII paths survive; most other strings here use
        /// LPStr, which is the ANSI code page.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr NativeApiCreate(
            // C9Loglevel
            int loglevel, 
           [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(Utf8StringMarshaler))]
            // cosnt char*
            string logdir,
           [MarshalAs(UnmanagedType.I1)]
            // bool
            bool is_master_enc
        );

        /// <summary>
        /// Releases the engine instance. Dispose is its only caller here, and right after the call
        /// the handle is replaced with zero.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void NativeApiDestroy(IntPtr native);

        /// <summary>
        /// Seventeen arguments follow the handle, and the native side reads them purely by
        /// position, so their order must match the native prototype exactly. All text goes as ANSI,
        /// firmid goes as a 64-bit unsigned integer, and productType goes as a plain int.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiLogin(IntPtr native,
           [MarshalAs(UnmanagedType.LPStr)]
            // const char*
            string url,
           [MarshalAs(UnmanagedType.LPStr)]
            //const char*
            string uname,
            [MarshalAs(UnmanagedType.LPStr)]
            //const char*
            string givenName,
            [MarshalAs(UnmanagedType.LPStr)]
            //const char*
            string authToken,
           int userid, 
           [MarshalAs(UnmanagedType.LPStr)]
            // const char*
            string sessid, 
           [MarshalAs(UnmanagedType.LPStr)]
            // const char*
            string fname, 
           ulong firmid,
           [MarshalAs(UnmanagedType.I1)]
            //BOOL
            bool isRemote,
           [MarshalAs(UnmanagedType.I1)]
            //BOOL
            bool useProxy,
           [MarshalAs(UnmanagedType.LPStr)]
            //cosnt char*
            string proxyAddress,
            int proxyPort,
           [MarshalAs(UnmanagedType.LPStr)]
            //cosnt char*
            string proxyUname,
           [MarshalAs(UnmanagedType.LPStr)]
            //cosnt char*
            string proxyPassword,
            [MarshalAs(UnmanagedType.LPStr)]
            //cosnt char*
            string userStatus,
            [MarshalAs(UnmanagedType.LPStr)]
            //cosnt char*
            string userVersion,
            // C9ClientType
            int productType
        );
        /// <summary>
        /// Both flags cross as single bytes, and audioDriver is the int value of a
        /// C9AudioDriverType. StartAudioEngine returns the int result unchanged.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiStartAudioEngine(IntPtr native,
           [MarshalAs(UnmanagedType.I1)]
           // BOOL
           bool enableAudioDeviceRedirect,
           // C9AudioDriverType
           int audioDriver,
           [MarshalAs(UnmanagedType.I1)]
           //bool
           bool enableTls13
        );
        /// <summary>
        /// Nine arguments follow the handle: volume travels as a 32-bit float and the five trailing
        /// flags as one byte each. Because the five flags share a type, swapping any two of them
        /// would still compile but would exchange their meanings.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiSubscribeToCh(IntPtr native,
             //const char*
           [MarshalAs(UnmanagedType.LPStr)] string vcname,
             //const char*
           [MarshalAs(UnmanagedType.LPStr)] string groupID,
            float volume,
            //C9GlobalMuteType
            int globalMute,
           [MarshalAs(UnmanagedType.I1)]
            //BOOL
            bool privacyEnabled,
           [MarshalAs(UnmanagedType.I1)]
            //BOOL
            bool historyEnabled,
           [MarshalAs(UnmanagedType.I1)]
            //BOOL
            bool enableRecording,
           [MarshalAs(UnmanagedType.I1)]
            //bool
            bool isHootTalker,
           [MarshalAs(UnmanagedType.I1)]
            //bool
            bool sharedGateway
            );



        /// <summary>
        /// This matches user_id_t on the native side: an ANSI string pointer followed by an int.
        /// Changing the field order would break the layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        struct NativeApiUser {
            /// <summary>
            /// Marshaled as a pointer to a null-terminated ANSI copy of the name. When an array of
            /// these structs is passed in, the marshaler builds those copies for the duration of
            /// the call only.
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            public string username;
            /// <summary>
            /// Sits right after the string pointer. With sequential layout the struct is a pointer,
            /// an int and trailing padding: for example 16 bytes in a 64-bit process and 8 bytes in
            /// a 32-bit one.
            /// </summary>
            public int userid;
        }

        /// <summary>
        /// The array is copied as one contiguous block of C9VirtualChannelObject values, and the
        /// marshaler reads its length from count at index 2. The only caller passes objects.Length,
        /// so the length and count always agree.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiSubscribeToMultipleVirtualChannels(IntPtr native,
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)]
            //const C9VirtualChannelObject*
            C9VirtualChannelObject[] objs,
             int count,
            //C9ButtonType
            int type,
            //C9GlobalMuteType
            int globalMute,
           [MarshalAs(UnmanagedType.I1)]
            //BOOL
            bool channel_active,
           [MarshalAs(UnmanagedType.I1)]
            //BOOL
            bool mic_on,
            int device,
           [MarshalAs(UnmanagedType.I1)]
            //BOOL
            bool enableRecording
            );

        /// <summary>
        /// Takes only the channel name as ANSI text. UnSubscribeFromCh forwards the int result
        /// unchanged.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiUnSubscribeFromCh(IntPtr native,
             //const char*
           [MarshalAs(UnmanagedType.LPStr)] string vcname
            );

        /// <summary>
        /// Same shape as NativeApiUnSubscribeFromCh, a handle plus one ANSI channel name, but bound
        /// to a separate native entry point.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiUnSetSharedObject(IntPtr native,
             //const char*
           [MarshalAs(UnmanagedType.LPStr)] string vcname
            );

        /// <summary>
        /// SizeParamIndex 2 counts the native arguments, so it points at count; the native handle
        /// is argument 0.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiConnectToMultipleCh(IntPtr native,
           [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPStr, SizeParamIndex = 2)]
            // cosnt char** 
            string[] vcnames, int count,
           [MarshalAs(UnmanagedType.I1)]
            //bool
            bool pushtotalk,
            int bitrate
            );

        /// <summary>
        /// Extended form of NativeApiConnectToMultipleCh that inserts a device int between the
        /// pushtotalk flag and the bitrate. The ConnectToMultipleCh overload that takes an
        /// AudioDeviceTarget is the only caller.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiConnectToMultipleChEx(IntPtr native,
           [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPStr, SizeParamIndex = 2)]
            // cosnt char** 
            string[] vcnames, int count,
           [MarshalAs(UnmanagedType.I1)]
            //bool
            bool pushtotalk, int device, int bitrate
            );

        /// <summary>
        /// Takes one ANSI channel name and the pushtotalk flag as a single byte, with no device or
        /// hold settings.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiConnectToCh(IntPtr native,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string vcname,
           [MarshalAs(UnmanagedType.I1)]
            //BOOL
            bool pushtotalk
        );

        /// <summary>
        /// Disconnects by channel name alone, with clear_hold as one byte. The DisconnectFromCh
        /// overload without a remote id forwards here.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiDisconnectFromCh(IntPtr native,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string vcname,
           [MarshalAs(UnmanagedType.I1)]
            //BOOL
            bool clear_hold
        );

        /// <summary>
        /// Takes only the channel name. DisconnectFromMulticastCh forwards the int result
        /// unchanged.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiDisconnectFromMulticastCh(IntPtr native,
           [MarshalAs(UnmanagedType.LPStr)]
            //cosnt char*
            string vcname
        );

        /// <summary>
        /// Both identifiers are ANSI strings, the channel first and the peer id second, which is
        /// the same order ReconnectCh takes them in.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiReconnectCh(IntPtr native,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string vc_name,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string rmt_peer_id
        );

        /// <summary>
        /// Three ANSI strings in channel, ucid, ucts order. SetUICallID passes them straight
        /// through, so arguments swapped by a caller would reach the engine swapped.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiSetUICallID(IntPtr native,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string vcname,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string ucid,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string ucts
        );

        /// <summary>
        /// SetDialNumber and SetDialNumberOnly reach two different entry points that share the same
        /// channel-then-number signature, so only the entry point name tells the two apart.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiSetDialNumber(IntPtr native,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string vcname,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string dialNumber
        );

        /// <summary>
        /// Same parameter list as NativeApiSetDialNumber. SetDialNumberOnly is the caller.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiSetDialNumberOnly(IntPtr native,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string vcname,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string dialNumber
        );

        /// <summary>
        /// The digits travel as one ANSI string for the named channel, and the wrapper does not
        /// check which characters they contain.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiSendDtmfDigits(IntPtr native,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string vcname,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string digits
        );

        /// <summary>
        /// Six ints follow the handle, with the event, direction and device enums flattened to int.
        /// PlayTone already takes them as ints, so no enum conversion happens on the managed side.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiPlayTone(IntPtr native,
            //C9DTMFEvent
            int dtmfEvent,
            int freq,
            int levelq15,
            int duration,
            //C9ToneDirection
            int direction,
            //NativeAudioDevice
            int device
        );

        /// <summary>
        /// The recording path uses the UTF-8 marshaler, as logdir does, while the three flags are
        /// single bytes.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiConfigureRecording(IntPtr native,
           [MarshalAs(UnmanagedType.I1)]
            // bool
            bool enable,
           [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(Utf8StringMarshaler))]
            // cosnt char*
            string path,
           [MarshalAs(UnmanagedType.I1)]
            // bool
            bool isStereo,
           [MarshalAs(UnmanagedType.I1)]
            // bool
            bool isC9W
        );

        /// <summary>
        /// Four ANSI strings in order: channel, peer id, socket id and payload. The payload travels
        /// as null-terminated text, so it ends at its first null character and must contain only
        /// characters the ANSI conversion keeps.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiSendToPeer(IntPtr native,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string vc_name,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string rmt_peer_id,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string rmt_socketid,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string data
        );

        /// <summary>
        /// The return value is marshaled as an ANSI string, and the runtime frees the native buffer
        /// with CoTaskMemFree after copying it.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        static extern string NativeApiReadCallStatistics(IntPtr native,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string vcname,
            // C9ReportType.REPORT_TYPE_ALL
            int reportType,
           [MarshalAs(UnmanagedType.I1)]
            // bool
            bool printFlag,
           [MarshalAs(UnmanagedType.I1)]
            // bool
            bool isLocal
        );
        /// <summary>
        /// Returns a pointer to count string pointers. GetAudioInputDeviceNames hands both the
        /// pointer and count to PtrToStringUTF8Array, which decodes and releases them.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr NativeApiGetAudioInputDeviceNames(IntPtr native,
            [Out]
            // int*
            out int count
        );

        /// <summary>
        /// Output-side twin of NativeApiGetAudioInputDeviceNames, with the same pointer-and-count
        /// contract. GetAudioOutputDeviceNames consumes it the same way.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr NativeApiGetAudioOutputDeviceNames(IntPtr native,
            [Out]
            // int*
            out int count
        );

        /// <summary>
        /// Seven arguments follow the handle. Hold and device are enum ints placed between the
        /// privacy flag and the two trailing flags, and ConnectToCh is the only caller.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiConnectToChEx(IntPtr native,
            [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string vc_name,
            [MarshalAs(UnmanagedType.I1)]
            //BOOL
            bool pushtotalk,
            [MarshalAs(UnmanagedType.I1)]
            //BOOL
            bool privacyEnable,
            // C9HoldTypeEnum
            int hold,
            //C9AudioDeviceTarget
            int device,
            [MarshalAs(UnmanagedType.I1)]
            //BOOL
            bool mutemic,
            [MarshalAs(UnmanagedType.I1)]
            //BOOL
            bool boxon
        );

        /// <summary>
        /// Adds a remote peer id between the channel name and clear_hold. It is reached through the
        /// three-argument DisconnectFromCh overload.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiDisconnectFromChEx(IntPtr native,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string vcname,
            [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string remotepid,
           [MarshalAs(UnmanagedType.I1)]
            //BOOL
            bool clear_hold
        );

        /// <summary>
        /// One entry point serves both directions, chosen by isInput. The returned pointer and
        /// count are consumed by GetAudioInputDevices and GetAudioOutputDevices through
        /// PtrToStringUTF8Array.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr NativeApiGetAudioDevices(IntPtr native,
           [MarshalAs(UnmanagedType.I1)]
            // bool
            bool isInput,
            [Out]
            // int*
            out int count
        );

        /// <summary>
        /// Takes a device enum value as an int and returns an int reading. GetAudioInputLevel
        /// forwards it unchanged.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiGetAudioInputLevel(IntPtr native,
            //NativeAudioDevice
            int device
        );

        /// <summary>
        /// Output counterpart of NativeApiGetAudioInputLevel, with the same device int and int
        /// result.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiGetAudioOutputLevel(IntPtr native,
            //NativeAudioDevice
            int device
        );
        /// <summary>
        /// The state goes in as a one-byte bool and an int comes back. IsRemoteDesktop passes both
        /// through.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiIsRemoteDesktop(IntPtr native,
            // bool
            [MarshalAs(UnmanagedType.I1)] bool state
        );

        /// <summary>
        /// Volume and device are both plain ints. The range the engine accepts for volume is not
        /// checked anywhere in this class.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiSetMicVolume(IntPtr native,
           int volume,
            //NativeAudioDevice
            int device
        );

        /// <summary>
        /// Takes only the device value. GetMicVolume returns the int result unchanged.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiGetMicVolume(IntPtr native,
            //NativeAudioDevice
            int device
        );

        /// <summary>
        /// The mute flag goes first as one byte, then the device int.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiSetSystemMicInputMute(IntPtr native,
           [MarshalAs(UnmanagedType.I1)]
            //bool
            bool mute,
            //NativeAudioDevice
            int device
        );

        /// <summary>
        /// useHardwareVolume follows the device here and in NativeApiGetSpeakerVolume, so a setter
        /// call and a getter call can name the same volume source.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiSetSpeakerVolume(IntPtr native,
           int volume,
            //NativeAudioDevice
            int device,
           [MarshalAs(UnmanagedType.I1)]
            //bool
            bool useHardwareVolume
        );

        /// <summary>
        /// Read side of the speaker volume pair. It takes the same device and useHardwareVolume
        /// values as the setter.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiGetSpeakerVolume(IntPtr native,
            //NativeAudioDevice
            int device,
           [MarshalAs(UnmanagedType.I1)]
            //bool
            bool useHardwareVolume
        );

        /// <summary>
        /// Returns a thread count for the device as an int. GetRecordThreadCount forwards it
        /// unchanged.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiGetRecordThreadCount(IntPtr native,
            //NativeAudioDevice
            int device
        );

        /// <summary>
        /// Playback counterpart of NativeApiGetRecordThreadCount.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiGetPlaybackThreadCount(IntPtr native,
            //NativeAudioDevice
            int device
        );

        /// <summary>
        /// Single-channel form of the volume setter. The float crosses as 32 bits, and the managed
        /// side applies no scaling.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiSetChannelOutputVolume(IntPtr native,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string vcname,
            float volume
        );

        /// <summary>
        /// Both arrays take their length from count, the argument at index 3, so they must be the
        /// same length.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiSetMultipleChannelOutputVolume(IntPtr native,
           [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPStr, SizeParamIndex = 3)]
            // const char*const*
            string[] vcnames,
           [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)]
            float[] volumes, int count
        );

        /// <summary>
        /// Left and right values are separate 32-bit floats, passed through unchanged from
        /// SetOutputVolumePan.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiSetOutputVolumePan(IntPtr native,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string vcname,
            float left,
            float right
        );

        /// <summary>
        /// Returns an int level for one channel, looked up by its ANSI name.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiGetChOutputLevel(IntPtr native,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string vcname
        );

        /// <summary>
        /// The flag goes first, then the device int.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiSetLocalMonitor(IntPtr native,
           [MarshalAs(UnmanagedType.I1)]
            // bool
            bool enable,
            //NativeAudioDevice
            int device
        );

        /// <summary>
        /// Takes a raw pointer instead of a string array so the strings can be UTF-8.
        /// SetWebRtcOption supplies a block from StringUTF8ArrayToPtr together with its element
        /// count.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiSetWebRtcOption(IntPtr native,
            // const char**
            IntPtr options, int count
        );

        /// <summary>
        /// The device target comes before the raw UTF-8 option block, which SetAudioDeviceOptions
        /// builds before the call and frees after it.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiSetAudioDeviceOptions(IntPtr native,
            //C9AudioDeviceTargetEnum
            int target,
            //const char**
            IntPtr options, int count
        );

        /// <summary>
        /// The file name is UTF-8. start sits before the device, loop and mixWithMicrophone follow
        /// the name as single bytes, and volume is the last argument.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiPlayFileAsMicrophone(IntPtr native,
           [MarshalAs(UnmanagedType.I1)]
            // bool
            bool start,
            //NativeAudioDevice
            int device,
           [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(Utf8StringMarshaler))]
           // cosnt char*
           string filename,
           [MarshalAs(UnmanagedType.I1)]
            // bool
            bool loop,
           [MarshalAs(UnmanagedType.I1)]
            // bool
            bool mixWithMicrophone,
            float volume
        );

        /// <summary>
        /// Here loop is an unsigned 32-bit value, not the one-byte loop flag of
        /// NativeApiPlayFileAsMicrophone. StartPlayFileLocally returns the int result.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiStartPlayFileLocally(IntPtr native,
            //NativeAudioDevice
            int device,
           [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(Utf8StringMarshaler))]
            // cosnt char*
            string filename,
            uint loop,
            float volumeScaling,
           [MarshalAs(UnmanagedType.I1)]
            // bool
            bool enableCallback
        );

        /// <summary>
        /// Stops playback identified by the device and handler pair.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiStopPlayFileLocally(IntPtr native,
            //NativeAudioDevice
            int device,
            int handler
        );

        /// <summary>
        /// Same parameters as NativeApiStartPlayFileLocally, bound to the Ex entry point.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiStartPlayFileLocallyEx(IntPtr native,
            //NativeAudioDevice:
            int device,
           [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(Utf8StringMarshaler))]
            // cosnt char*
            string filename,
            uint loop,
            float volumeScaling,
           [MarshalAs(UnmanagedType.I1)]
            // bool
            bool enableCallback
        );

        /// <summary>
        /// Unlike NativeApiStopPlayFileLocally, this takes only the handler and no device.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiStopPlayFileLocallyEx(IntPtr native,
            int handler
        );

        /// <summary>
        /// The gain value is a float placed between the enable flag and the device.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiSetExtraMicGain(IntPtr native,
           [MarshalAs(UnmanagedType.I1)]
            // bool
            bool enable,
            float value,
            //NativeAudioDevice
            int device
        );

        /// <summary>
        /// A one-byte flag and a device int. PlayWizardAudioClip passes both unchanged.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiPlayWizardAudioClip(IntPtr native,
            // bool
           [MarshalAs(UnmanagedType.I1)]
            bool enable,
            //NativeAudioDevice
            int device
        );

        /// <summary>
        /// Returns a buffer pointer and writes its length to a pointer-sized out value that mirrors
        /// a native size_t. PlayAudioHistory copies the bytes and then frees the buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr NativeApiPlayAudioHistory(IntPtr native,
            //C9PlayAudioHistoryFunc
            int function,
            int timeSec,
            float volume,
            // size_t*
            out IntPtr size
        );

        /// <summary>
        /// Returns an ANSI string that the runtime marshals and releases the same way as the result
        /// of NativeApiReadCallStatistics.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        static extern string NativeApiGetPeerIceConnectionStatus(IntPtr native,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string vcname,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string rmt_peer_id
        );

        /// <summary>
        /// Three ANSI strings: url, user name and password.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiAddStunServer(IntPtr native,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string url,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string uname,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string password
        );

        /// <summary>
        /// Same parameters as NativeApiAddStunServer at a separate entry point. AddSecureStunServer
        /// is the caller.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiAddSecureStunServer(IntPtr native,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string url,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string uname,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string password
        );

        /// <summary>
        /// Registers a local user by name, with atten_dB as an int. NativeApiAddLocalUserId is the
        /// id-based counterpart.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiAddLocalUserName(IntPtr native,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string uname,
            int atten_dB
        );

        /// <summary>
        /// Takes a numeric id and an int atten_dB, with no string marshaling.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiAddLocalUserId(IntPtr native,
            int id,
            int atten_dB
        );

        /// <summary>
        /// Channel name, then device int. MoveToHandset discards the int this returns.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiMoveToHandset(IntPtr native,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string vcname,
            int device
        );

        /// <summary>
        /// Channel name, then a one-byte flag. NativeApiSetPrivacy and NativeApiSetEnableNack have
        /// the same shape.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiPushToSignal(IntPtr native,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string vcname,
           [MarshalAs(UnmanagedType.I1)]
            // bool
            bool enable
        );

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiSetPrivacy(IntPtr native,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string vcname,
           [MarshalAs(UnmanagedType.I1)]
            // bool
            bool enable
        );

        /// <summary>
        /// Channel name and a one-byte mute flag, forwarded from SetGlobalFirmMute.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiSetGlobalFirmMute(IntPtr native,
            // const char*
           [MarshalAs(UnmanagedType.LPStr)] string vc_name,
            // bool
           [MarshalAs(UnmanagedType.I1)] bool mute
        );

        /// <summary>
        /// delay_ms is the last argument, after the channel and peer strings.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiSetMinimumPlayoutDelay(IntPtr native,
            // const char*
           [MarshalAs(UnmanagedType.LPStr)] string vcname,
            // const char*
           [MarshalAs(UnmanagedType.LPStr)] string rmt_peer_id,
            // int
           int delay_ms

        );

        /// <summary>
        /// The loopback test type goes as an int, followed by three ANSI server strings and a
        /// duration in milliseconds.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiStartLoopbackTest(IntPtr native,
            // C9LoopbackTestType,
            int type,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string stunUrl,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string stununame,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string password,
            int duration_ms
        );

        /// <summary>
        /// Both arguments are ANSI strings passed from setIceDebug, and this class enforces no
        /// format on them.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiSetIceDebug(IntPtr native,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string vcname,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string control
        );

        /// <summary>
        /// Channel name and a one-byte enable flag.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiSetEnableNack(IntPtr native,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string vcname,
           [MarshalAs(UnmanagedType.I1)]
            // bool
            bool enable
        );

        /// <summary>
        /// Sets a socket id for one channel. UpdateSfuSocketId is the caller.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiSetSfuSocketId(IntPtr native,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string vc_name,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string socket_id
        );

        /// <summary>
        /// Inserts a conf_id string between the channel and the socket id, compared with
        /// NativeApiSetSfuSocketId.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiSetConferenceSfuSocketId(IntPtr native,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string vc_name,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string conf_id,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string socket_id
        );

        /// <summary>
        /// SizeParamIndex 2 points at count, which UpdateSfuVcSet fills from the array length.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiAddSfuVC(IntPtr native,
           [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPStr, SizeParamIndex = 2)]
            // cosnt char** 
            string[] vc_names, int count
        );

        /// <summary>
        /// Two ints, minimum then maximum. SetUDPPortRange passes them in that order without
        /// comparing them.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiSetPortRange(IntPtr native,
            //int
            int min_port,
            //int
            int max_port
        );

        /// <summary>
        /// exit goes as one byte and reason as ANSI text. Close forwards the int result.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiClose(IntPtr native,
          [MarshalAs(UnmanagedType.I1)]
            // bool
            bool exit,
         [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string reason
        );


        /// <summary>
        /// Managed callback signature behind the OnEvent event. Each native event arrives as one
        /// DotNetEventArg.
        /// </summary>
        public delegate void DotNetEventHandler(DotNetEventArg arg);

        /// <summary>
        /// Receives the address of the unmanaged listener block, not a delegate, so the runtime
        /// marshals nothing here. The constructor and Dispose manage that block's lifetime.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void NativeApiRegisterListener(IntPtr native,
            // NativeApiEventHandler*
            IntPtr listener);

        /// <summary>
        /// The field order must match the native listener struct: OnEvent first, then
        /// OnHidDeviceData.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        struct NativeApiEventHandler {
            /// <summary>
            /// Marshaled into the block as a native function pointer, in the first slot of the
            /// table.
            /// </summary>
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public DelegateOnEvent OnEvent;

            /// <summary>
            /// Second function pointer, right after OnEvent's pointer, so the struct is two
            /// pointers wide: 16 bytes in a 64-bit process.
            /// </summary>
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public DelegateOnHidDeviceData OnHidDeviceData;

            /// <summary>
            /// Both strings are UTF-8 and are decoded by the custom marshaler before NativeOnEvent
            /// sees them.
            /// </summary>
            [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
            public delegate void DelegateOnEvent(IntPtr self,
               [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(Utf8StringMarshaler))]
                // const char*
                string arg1, 
               [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(Utf8StringMarshaler))]
                // const char*
                string arg2);

            /// <summary>
            /// SizeParamIndex 3 sizes data from length, the fourth native argument after self and
            /// index. The bytes are copied into a new managed array before NativeOnHidDeviceData
            /// runs.
            /// </summary>
            [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
            public delegate void DelegateOnHidDeviceData(IntPtr self,
                // int index
                int index,
                [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)]
                byte[] data, uint length
            );
        }
        #endregion


        /// <summary>
        /// Three limits passed as ints in kilobytes, hours and days, as the parameter names state.
        /// StartLogRotation forwards them unchanged.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void NativeApiStartLogRotation(IntPtr native, int fileSizeLimitKB, int rotationTimeHr, int storeTimeDay);

        /// <summary>
        /// enable, type, fc, gaindB and Q come from C9FilterParams, and the transmit filter kind is
        /// the last int. fc, gaindB and Q cross as 64-bit doubles.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void NativeApiSetTransmitFilter(IntPtr native,
            //bool
           [MarshalAs(UnmanagedType.I1)]
            bool enable,
            //C9FilterType
            int type,
            double fc,
            double gaindB, double Q,
            //C9TransmitFilterType
            int filterType
        );

        /// <summary>
        /// Tone values pass through unchanged to the native engine, and server_time is a 64-bit
        /// millisecond timestamp.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiStartBeepToneService(IntPtr native,
            /// beep duration in ms
            int duration,
            /// beep frequency in Hz
            int frequency,
            /// beep level in dBm
            int level,
            int interval,
            // server_time
            long server_time,
            // C9AudioDeviceTarget
            int device,
            // bool
            [MarshalAs(UnmanagedType.I1)]
            bool record_only
            );

        /// <summary>
        /// Sets one key and value pair for a channel, with all three strings in ANSI and updateSo
        /// as a trailing one-byte flag. It returns nothing.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void NativeApiSetStringFieldInSo(
            IntPtr native,
             // const char*
           [MarshalAs(UnmanagedType.LPStr)]
            string vcname,
             // const char*
           [MarshalAs(UnmanagedType.LPStr)]
            string key,
             // const char*
           [MarshalAs(UnmanagedType.LPStr)]
            string value,
             // bool
           [MarshalAs(UnmanagedType.I1)]
            bool updateSo
            );

        /// <summary>
        /// Same five filter fields as the transmit filter but ending in a device int.
        /// SetDetectDistortion fills them from C9FilterParams.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void NativeApiSetDetectDistortion(IntPtr native,
             //bool
            [MarshalAs(UnmanagedType.I1)]
            bool enable,
             //C9FilterType
            int type,
            double fc,
            double gaindB, double Q,
            // int
            int device
        );

        /// <summary>
        /// eqPreset comes first, and filter_num and device come last, around the same five filter
        /// fields. SetOutputEqFilterGain is the caller.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void NativeApiSetOutputEqFilter(IntPtr native,
            // int
            int eqPreset,
            //bool
            [MarshalAs(UnmanagedType.I1)]
            bool enable,
            //C9FilterType
            int type,
            double fc,
            double gaindB, double Q,
            // int
            int filter_num,
            // int
            int device
        );

        /// <summary>
        /// A one-byte flag and the dump type as an int. SetDump converts C9DumpType to int.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void NativeApiSetDump(IntPtr native,
            // bool
           [MarshalAs(UnmanagedType.I1)]
            bool enable,
            // C9DumpType
            int type
        );

        /// <summary>
        /// Fourteen arguments follow the handle. talkers is sized by count at index 5, and codec is
        /// the text form produced by CodecEnumToString, not an enum value.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiInitializeMulticastCh(IntPtr native,
            // const char* vc,
           [MarshalAs(UnmanagedType.LPStr)]
            string vc,
            // const char* r_ip,
           [MarshalAs(UnmanagedType.LPStr)]
            string r_ip,
            // int r_port,
            int r_port,
            // const user_id_t* talkers,
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 5)]
            NativeApiUser[] talkers,
            // int talkers.Count,
            int count,
            // const char* l_ip,
           [MarshalAs(UnmanagedType.LPStr)]
            string l_ip,
            // int l_port,
            int l_port,
            // const char* codec,
           [MarshalAs(UnmanagedType.LPStr)]
            string codec,
            // bool enableRecording,
           [MarshalAs(UnmanagedType.I1)]
            bool enableRecording,
            // float volume,
            float volume,
            // int max_recv_num,
            int max_recv_num,
            // int max_jitter_buffer_size,
            int max_jitter_buffer_size,
            // C9MulticastType type,
            int type,
            // int device
            int device
        );

        /// <summary>
        /// Channel name, the mode enum as an int, then the bitrate. SetBitrateControl converts
        /// C9BitrateCtrlMode.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiSetBitrateControl(IntPtr native,
            // const char* vcname,
           [MarshalAs(UnmanagedType.LPStr)]
            string vcname,
            // C9BitrateCtrlMode mode,
            int mode,
            // int bitrate
            int bitrate
        );
        /// <summary>
        /// Heartbeat interval in seconds, as an int.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiSetWebsocketHeartbeatSec(IntPtr native, int timeSec);
        /// <summary>
        /// Stops the beep service for one device target, given as its int value.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiStopBeepToneService(IntPtr native, int device);

        /// <summary>
        /// The channel name is ANSI but file_name is UTF-8, and server_time_ms is a 64-bit value.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiStartChToneService(IntPtr native,
            [MarshalAs(UnmanagedType.LPStr)]
            string vc_name,
            [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(Utf8StringMarshaler))]
            string file_name,
            int level_dbm,
            int interval,
            long server_time_ms
        );

        /// <summary>
        /// Takes only the channel name.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiStopChToneService(IntPtr native,
            [MarshalAs(UnmanagedType.LPStr)]
            string vc_name
        );

        /// <summary>
        /// Channel name and an int level.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiUpdateBeepToneForMCU(IntPtr native,
            [MarshalAs(UnmanagedType.LPStr)]
            string vcname,
            int level
        );

        /// <summary>
        /// level, a one-byte local-beep flag and an int type_mask, reached from EnableBeepTone.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiEnableBeepToneInSO(IntPtr native,
            int level,
           [MarshalAs(UnmanagedType.I1)]
            bool enable_local_beep,
            int type_mask
          );

        /// <summary>
        /// Takes a 64-bit server time. UpdateNTPTime passes it unchanged.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiUpdateNTPTime(IntPtr native, long server_time);

        /// <summary>
        /// Takes the device as an int. SetFirmLineDefaultAudioDevice forwards the result.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiSetFirmLineDefaultAudioDevice(IntPtr native, int device);

        /// <summary>
        /// Address, port, user and password in the same order Login uses for its proxy fields.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiConfigSharedPortAllocate(IntPtr native,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string proxy_address,
            int proxy_port,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string proxy_uname,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string proxy_password
        );

        /// <summary>
        /// Timeout as an int named duration.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiSetWebsocketTimeout(IntPtr native, int duration);

        /// <summary>
        /// A one-byte flag, then the interval int.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiSetRecordingRotation(IntPtr native,
            // bool
            [MarshalAs(UnmanagedType.I1)] bool enable,
            int interval
        );

        /// <summary>
        /// The capacity enum crosses as an int.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiSetJitterCapacity(IntPtr native,
            //C9JitterCapacity
            int capacity
        );

        /// <summary>
        /// The path uses the UTF-8 marshaler, so folder names outside the ANSI code page reach the
        /// engine intact.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiSetCrashDumpPath(IntPtr native,
           [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(Utf8StringMarshaler))]
            // cosnt char*
            string path
        );

        /// <summary>
        /// No arguments beyond the handle, and no result.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void NativeApiMakeCrashDumpFile(IntPtr native);

        /// <summary>
        /// The result is read back as one byte, and any nonzero byte becomes true.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        // bool
        static extern bool NativeApiIsAnyAudioConnected(IntPtr native,
             // cosnt char*
           [MarshalAs(UnmanagedType.LPStr)]
            string vc
        );

        /// <summary>
        /// Channel name and remote peer id, both ANSI.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiDisconnectPeer(IntPtr native,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string vcname,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string remotepid
        );

        /// <summary>
        /// Raw pointer to a UTF-8 string array built by SetNetworkIgnorePrefixs, with its element
        /// count.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiSetNetworkIgnorePrefixs(IntPtr native,
            // const char**
            IntPtr ignore_prefixs,
            int count
        );

        /// <summary>
        /// is_playback and device select which setting is read, and the one-byte result becomes a
        /// managed bool.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        // bool
        static extern bool NativeApiGetExclusiveMode(IntPtr native,
            //bool
           [MarshalAs(UnmanagedType.I1)]
            bool is_playback,
            //C9AudioDeviceTarget
            int device
        );

        /// <summary>
        /// interval and max_reconnect are ints, and the detection flag is a single byte.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiConfigureQosService(IntPtr native, int interval, int max_reconnect,
            //bool
           [MarshalAs(UnmanagedType.I1)]
            bool enable_discard_detection);

        /// <summary>
        /// A one-byte start flag followed by two ANSI channel names.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiStartStopConferenceVirtualChannels(IntPtr native,
            //bool
           [MarshalAs(UnmanagedType.I1)]
            bool start,
             // const char*
           [MarshalAs(UnmanagedType.LPStr)]
            string vc_name1,
             // const char*
           [MarshalAs(UnmanagedType.LPStr)]
            string vc_name2
        );

        /// <summary>
        /// Three ANSI names and two one-byte flags, with no result.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void NativeApiSetInConference(IntPtr native,
            //bool
           [MarshalAs(UnmanagedType.I1)]
            bool in_conference,
             // const char*
           [MarshalAs(UnmanagedType.LPStr)]
            string target_vc,
             // const char*
           [MarshalAs(UnmanagedType.LPStr)]
            string base_vc,
             // const char*
           [MarshalAs(UnmanagedType.LPStr)]
            string supervisor,
           [MarshalAs(UnmanagedType.I1)]
            bool updateSo
        );

        /// <summary>
        /// Four ANSI strings and no result. StartCdtConferece keeps the same argument order.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void NativeApiStartCdtConferece(IntPtr native,
             // const char*
           [MarshalAs(UnmanagedType.LPStr)] 
            string based,
             // const char*
           [MarshalAs(UnmanagedType.LPStr)]
            string target,
             // const char*
           [MarshalAs(UnmanagedType.LPStr)]
            string my_pid,
             // const char*
           [MarshalAs(UnmanagedType.LPStr)]
            string media_server_sid
        );

        /// <summary>
        /// Same four ANSI strings as NativeApiStartCdtConferece, in the same order.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void NativeApiLeaveCdtConference(IntPtr native,
            // const char* based,
           [MarshalAs(UnmanagedType.LPStr)]
            string based,
            // const char* target,
           [MarshalAs(UnmanagedType.LPStr)]
            string target,
            // const char* my_pid,
           [MarshalAs(UnmanagedType.LPStr)]
            string my_pid,
            // const char* media_server_sid
           [MarshalAs(UnmanagedType.LPStr)]
            string media_server_sid
        );

        /// <summary>
        /// Like NativeApiLeaveCdtConference without the target string.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void NativeApiStopConference(IntPtr native,
            // const char* based,
           [MarshalAs(UnmanagedType.LPStr)]
            string based,
            // const char* my_pid,
           [MarshalAs(UnmanagedType.LPStr)]
            string my_pid,
            // const char* media_server_sid
           [MarshalAs(UnmanagedType.LPStr)]
            string media_server_sid
        );

        /// <summary>
        /// mute comes first, then four ANSI identifiers in target, my_pid, rmt_pid,
        /// media_server_sid order.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void NativeApiMuteConferencePeer(IntPtr native,
            //bool
            [MarshalAs(UnmanagedType.I1)]
             bool mute,
             // const char*
           [MarshalAs(UnmanagedType.LPStr)]
            string target,
             // const char*
           [MarshalAs(UnmanagedType.LPStr)]
            string my_pid,
             // const char*
           [MarshalAs(UnmanagedType.LPStr)]
            string rmt_pid,
             // const char*
           [MarshalAs(UnmanagedType.LPStr)]
            string media_server_sid
        );

        /// <summary>
        /// The channel and self_pid are ANSI while file_name is UTF-8, and volume_scaling is the
        /// trailing float.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void NativeApiPlayToneInMCU(IntPtr native,
            // const char*
           [MarshalAs(UnmanagedType.LPStr)]
            string vcname,
            // const char*
           [MarshalAs(UnmanagedType.LPStr)]
            string self_pid,
           [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(Utf8StringMarshaler))]
            //const char*
            string file_name,
            float volume_scaling
        );

        /// <summary>
        /// Channel name, peer id and a one-byte mute flag, with no result.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void NativeApiMutePeerInMCU(IntPtr native,
            // const char*
           [MarshalAs(UnmanagedType.LPStr)]
            string vc_name,
            // const char*
           [MarshalAs(UnmanagedType.LPStr)]
            string pid,
            //bool
            [MarshalAs(UnmanagedType.I1)]
             bool mute
        );

        /// <summary>
        /// Channel name and a one-byte enable flag, with no result.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void NativeApiEnableVadInMCU(IntPtr native,
            // const char*
           [MarshalAs(UnmanagedType.LPStr)]
            string vc_name,
            //bool
            [MarshalAs(UnmanagedType.I1)]
             bool enable
        );

        /// <summary>
        /// Channel name and a one-byte mute flag, with no result. SetChannelMicMute is the caller.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void NativeApiSetChannelMicMute(IntPtr native,
            // const char*
           [MarshalAs(UnmanagedType.LPStr)]
            string vc_name,
            //bool
           [MarshalAs(UnmanagedType.I1)]
            bool mute
        );

        /// <summary>
        /// The returned UTF-8 string is decoded by the custom marshaler, which then decides whether
        /// the native buffer is released.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(Utf8StringMarshaler))]
        // return cosnt char*
        static extern string NativeApiRotateRecording(IntPtr native,
            // C9RecButtonType
            int type,
            //NativeAudioDevice
            int device
        );

        /// <summary>
        /// Returns text through the UTF-8 marshaler, as NativeApiRotateRecording does, but takes a
        /// channel name in place of a button type.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(Utf8StringMarshaler))]
        // return cosnt char*
        static extern string NativeApiRotateRecordingChannelized(IntPtr native,
            // const char*
            [MarshalAs(UnmanagedType.LPStr)]
            string vc_name,
            //NativeAudioDevice
            int device
        );

        /// <summary>
        /// Takes a 64-bit unsigned flag value, passed through unchanged.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiSetPreConfigurationFlag(IntPtr native, ulong flag);

        /// <summary>
        /// Channel name and a one-byte enable flag, with no result.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void NativeApiEnableRecordingForChannel(IntPtr native,
            // const char*
           [MarshalAs(UnmanagedType.LPStr)]
            string vc_name,
            //bool
           [MarshalAs(UnmanagedType.I1)]
            bool enable
        );

        /// <summary>
        /// Returns the device text through the UTF-8 marshaler, and is_input picks the direction.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(Utf8StringMarshaler))]
        // return cosnt char*
        static extern string NativeApiGetDefaultAudioDevice(IntPtr native,
           [MarshalAs(UnmanagedType.I1)]
            //bool
            bool is_input
        );

        /// <summary>
        /// Gain in dB as an int, with no result.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void NativeApiSetSipToC9RxGainDb(IntPtr native, int gainDb);

        /// <summary>
        /// Gain in dB as an int, with no result, mirroring NativeApiSetSipToC9RxGainDb.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void NativeApiSetC9ToSipTxGainDb(IntPtr native, int gainDb);

        /// <summary>
        /// talkers is sized by count at index 3: the handle is 0, the channel 1 and the array 2.
        /// SetTalkersForChannel builds the array.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void NativeApiSetTalkersForSfuHoot(IntPtr native,
           [MarshalAs(UnmanagedType.LPStr)]
            // const char*
            string vc_name,
           [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)]
            // const user_id_t*
            NativeApiUser[] talkers, int count
        );

        /// <summary>
        /// Sample rate as an int, with no result.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void NativeApiSetAudioRecordingSampleRate(IntPtr native, int sampleRate);

        /// <summary>
        /// reff is ANSI, and userids is an ANSI string array sized by count at index 3.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiGetUsersStatus(IntPtr native,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string reff,
           [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPStr, SizeParamIndex = 3)]
            // cosnt char** 
            string[] userids, int count
        );

        /// <summary>
        /// One ANSI status string.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int NativeApiSetUserStatus(IntPtr native,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string status
        );

        /// <summary>
        /// Array of id-and-name structs sized by count at index 2. UpdateLocalUsers fills it from a
        /// dictionary keyed by name.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void NativeApiUpdateLocalUsers(IntPtr native,
           [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)]
            //const user_id_t*
            NativeApiUser[] users,
            // int count
            int count
        );

        /// <summary>
        /// Server array sized by count at index 2, followed by a probing interval in seconds. The
        /// function returns nothing.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void NativeApiSetGlobalStunServers(IntPtr native,
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)]
            //const C9StunServer*
            C9StunServer[] srvs,
            //int
            int count,
            // int
            int probingIntervalSec
        );

        /// <summary>
        /// The event enum goes as an int, followed by an ANSI message.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void NativeApiProcessAudioDeviceRedirectEvent(IntPtr native,
            //C9AudioDeviceRedirectEvent
            int evt,
           [MarshalAs(UnmanagedType.LPStr)]
            // cosnt char*
            string msg
        );

        /// <summary>
        /// A one-byte flag and the initial state as an int.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void NativeApiEnableActiveClientToggling(IntPtr native,
            //bool
           [MarshalAs(UnmanagedType.I1)]
            bool enable,
            //C9ActiveClientState
            int initial_state
        );

        /// <summary>
        /// Takes the state as an int, and the trailing comment names its enum.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void NativeApiSetActiveClientState(IntPtr native, int state); //C9ActiveClientState

        /// <summary>
        /// Returns a one-byte bool, and device and policy are plain ints.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        // bool
        static extern bool NativeApiSetAudioDevicePolicy(IntPtr native, int device, int policy);

        /// <summary>
        /// The string is the codec name, clock rate and channel count passed to the multicast
        /// engine; any enum value without a case falls back to PCMU at 8000 Hz.
        /// </summary>
        string CodecEnumToString(C9CodecType type) {
            // G722 maps to a 16000 Hz clock, while PCM16_8000 and PCM16_16000 both map to L16 and
            // differ only in rate, 8000 against 16000.
            switch(type) {
                case C9CodecType.PCMU: return "PCMU/8000/1";
                case C9CodecType.G722: return "G722/16000/1";
                case C9CodecType.PCM16_8000: return "L16/8000/1";
                case C9CodecType.PCM16_16000: return "L16/16000/1";
                case C9CodecType.OPUS: return "opus/48000/1";
            }
            // Also reached for any value cast from an int outside the enum's named members.
            return "PCMU/8000/1";
        }

        /// <summary>
        /// Target of the OnEvent function pointer. arg1 and arg2 arrive as decoded managed strings
        /// and go to DotNetEventArg in the same order.
        /// </summary>
        void NativeOnEvent(IntPtr self, string arg1, string arg2) {
            DotNetEventArg e = new DotNetEventArg(arg1, arg2);
            // This runs on whatever thread the native engine raises the event from, and if no
            // handler is attached the event is dropped.
            OnEvent?.Invoke(e);
        }

        /// <summary>
        /// HID data is received and ignored, but the callback must exist because the native struct
        /// expects a valid function pointer.
        /// </summary>
        void NativeOnHidDeviceData(IntPtr self, int index, byte[] data, uint length) {
        }

        // トランスレータを作りたいので、できれば使わずに勘弁してほしい
        static string[] PtrToStringUTF8Array(IntPtr ptr, int count) {
            // A null pointer from native code means no list, and count is ignored in that case.
            if(ptr == IntPtr.Zero) {
                // Returns a fresh zero-length array, so callers can loop over the result without a
                // null check.
                return new string[0];
            }
            // count must not be negative, because the result array is sized from it before any
            // pointer is read.
            string[] results = new string[count];
            // In a 32-bit process the pointer size is 4, so a count of 3 reads offsets 0, 4 and 8.
            for(var i = 0; i < count; ++i) {
                // The native side returns an array of count pointers, each to a UTF-8 string;
                // entry i sits at byte offset i times the pointer size, for example offset 16 for
                // i = 2 in a 64-bit process.
                var p = Marshal.ReadIntPtr(ptr, i * Marshal.SizeOf(typeof(IntPtr)));
                // The UTF-8 marshaler copies the bytes into a managed string, so this step must
                // come before the pointer is freed.
                results[i] = (string)Utf8StringMarshaler.GetInstance("").MarshalNativeToManaged(p);
                // Each string and then the array itself are released with FreeHGlobal, so the
                // native side must allocate them in a way that matches this release; the pointer
                // is invalid after this call.
                Marshal.FreeHGlobal(p);

            }
            // The outer pointer array is released only after every element has been read from it.
            Marshal.FreeHGlobal(ptr);
            // The returned strings are managed copies and do not depend on the freed native
            // memory.
            return results;
        }

        // トランスレータを作りたいので、できれば使わずに勘弁してほしい
        static IntPtr StringUTF8ArrayToPtr(string[] array) {
            // The caller owns the block built here and must release it with FreeStringUTF8Array
            // using the same count, after the native call has returned.
            var ptr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(IntPtr)) * array.Length);
            // For two strings in a 64-bit process the block is 16 bytes, and the loop writes
            // element 0 at offset 0 and element 1 at offset 8.
            for(var i = 0; i < array.Length; ++i) {
                // Each element is encoded as its own UTF-8 buffer, and the array holds pointers to
                // these buffers.
                var p = Utf8StringMarshaler.GetInstance("").MarshalManagedToNative(array[i]);
                // Stores the buffer pointer in slot i, the same offset FreeStringUTF8Array later
                // reads to release it.
                Marshal.WriteIntPtr(ptr, i * Marshal.SizeOf(typeof(IntPtr)), p);
            }
            // Nothing marks the end of the block, so its element count has to travel with it to
            // the native call and to the free.
            return ptr;
        }

        /// <summary>
        /// Each wrapper that builds a block calls this right after its native call returns, using
        /// the same array length.
        /// </summary>
        static void FreeStringUTF8Array(IntPtr ptr, int count) {
            // A zero pointer means there is nothing to release, so no slot is read.
            if(ptr == IntPtr.Zero) {
                return;
            }
            // Each string buffer is freed before the array that holds their pointers, because the
            // pointers are read from that array.
            for(var i = 0; i < count; ++i) {
                // Reads slot i at the offset StringUTF8ArrayToPtr wrote it to.
                var p = Marshal.ReadIntPtr(ptr, i * Marshal.SizeOf(typeof(IntPtr)));
                Marshal.FreeHGlobal(p);
            }
            Marshal.FreeHGlobal(ptr);
        }

        /// <summary>
        /// The arguments map one to one onto NativeApiCreate, with enableMaster going in as
        /// is_master_enc. The later steps build and register the listener, so OnEvent can fire as
        /// soon as construction returns.
        /// </summary>
        public EventGateway(int loglevel, string logdir, bool enableMaster) {
            _native = NativeApiCreate(loglevel, logdir, enableMaster);
            // The delegates inside this struct are stored in a field so the garbage collector
            // cannot collect them while native code still holds their function pointers; a
            // collected delegate would make the next native event call into freed memory.
            _callbackDelegate = new NativeApiEventHandler {
                OnEvent = NativeOnEvent,
                OnHidDeviceData = NativeOnHidDeviceData
            };
            // The struct is copied into unmanaged memory and the native side keeps the pointer, so
            // _callback must stay allocated until NativeApiDestroy has run; Dispose frees it only
            // after destroying the native object.
            _callback = Marshal.AllocHGlobal(Marshal.SizeOf(_callbackDelegate));
            // fDeleteOld is false because _callback was just allocated and holds no earlier
            // structure to release.
            Marshal.StructureToPtr(_callbackDelegate, _callback, false);
            // The listener is registered right after creation, so events raised by the engine at
            // any later point reach NativeOnEvent.
            NativeApiRegisterListener(_native, _callback);
        }

        /// <summary>
        /// A second call does nothing, because both fields are zero after the first call and
        /// neither branch runs.
        /// </summary>
        public void Dispose() {
            if(_native != IntPtr.Zero) {
                // Destroy runs before the callback block is freed, so the engine cannot call back
                // through a freed listener while shutting down.
                NativeApiDestroy(_native);
                // After this, any method called on the object passes a zero handle instead of the
                // destroyed one.
                _native = IntPtr.Zero;
            }
            if(_callback != IntPtr.Zero) {
                Marshal.FreeHGlobal(_callback);
                // Zeroed so that a repeated Dispose cannot free the block twice.
                _callback = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Forwards every argument in the same order and converts productType to its int value.
        /// </summary>
        public int Login(string url, string uname, string givenName, string authToken, int userid, string sessid, string fname,
            int firmid, bool isRemote, bool useProxy,
            string proxyAddress, int proxyPort, string proxyUname, string proxyPassword, string userStatus, string userVersion, C9ProductType productType) {
                // firmid widens to the native ulong; a negative int would sign-extend into a very
                // large value.
                return NativeApiLogin(_native, url, uname, givenName, authToken, userid, sessid, fname, (ulong)firmid, isRemote, useProxy,
                    proxyAddress, proxyPort, proxyUname, proxyPassword, userStatus, userVersion, (int)productType);
        }
        /// <summary>
        /// Converts the driver enum to int and returns the native result unchanged.
        /// </summary>
        public int StartAudioEngine(bool enableAudioDeviceRedirect, C9AudioDriverType driver, bool enableTls13) {
            return NativeApiStartAudioEngine(_native, enableAudioDeviceRedirect, (int)driver, enableTls13);
        }
        /// <summary>
        /// recordingEnabled maps to the native enableRecording parameter, and globalMute becomes an
        /// int.
        /// </summary>
        public int SubscribeToCh(string vcname, string groupID, float volume, C9GlobalMuteType globalMute, bool privacyEnabled,
            bool historyEnabled, bool recordingEnabled, bool isHootTalker) {
                // The sharedGateway flag is always passed as false from this wrapper.
                return NativeApiSubscribeToCh(_native, vcname, groupID, volume, (int)globalMute, privacyEnabled, historyEnabled, recordingEnabled, isHootTalker, false);
        }

        /// <summary>
        /// Unpacks the five filter fields in the order the native prototype expects, between
        /// eqPreset and filter_num.
        /// </summary>
        public void SetOutputEqFilterGain(int eqPreset, C9FilterParams filter, int filter_num, int device) {
            NativeApiSetOutputEqFilter(_native, eqPreset, filter.enable, (int)filter.type, filter.fc, filter.gaindB, filter.Q, filter_num, device);
        }

        /// <summary>
        /// The count is taken from objects.Length, so a null array throws NullReferenceException
        /// before the native call.
        /// </summary>
        public int SubscribeToMultipleVirtualChannels(C9VirtualChannelObject[] objects, C9ButtonType type, C9GlobalMuteType globalMute, bool channelActive,
            bool micOn, int device, bool recordingEnabled) {
                return NativeApiSubscribeToMultipleVirtualChannels(
                    _native, objects, objects.Length, (int)type, (int)globalMute,
                    channelActive, micOn, device, recordingEnabled
                );
        }
        /// <summary>
        /// Forwards the channel name and returns the native int unchanged.
        /// </summary>
        public int UnSubscribeFromCh(string vcname) {
            return NativeApiUnSubscribeFromCh(_native, vcname);
        }
        /// <summary>
        /// Forwards the channel name and returns the native int unchanged.
        /// </summary>
        public int UnSetSharedObject(string vcname) {
            return NativeApiUnSetSharedObject(_native, vcname);
        }
        public int ConnectToMultipleCh(string[] vcnames, bool pushtotalk) {
            // With no bitrate given, this overload uses 16000.
            return ConnectToMultipleCh(vcnames, pushtotalk, 16000);
        }
        /// <summary>
        /// vcnames.Length supplies the count at SizeParamIndex 2, and a null array throws before
        /// native code is reached.
        /// </summary>
        public int ConnectToMultipleCh(string[] vcnames, bool pushtotalk, int bitrate) {
            return NativeApiConnectToMultipleCh(_native, vcnames, vcnames.Length, pushtotalk, bitrate);
        }
        /// <summary>
        /// This device-aware overload routes to the Ex entry point, placing the device between
        /// pushtotalk and bitrate.
        /// </summary>
        public int ConnectToMultipleCh(string[] vcnames, bool pushtotalk, AudioDeviceTarget audioDevice, int bitrate) {
            return NativeApiConnectToMultipleChEx(_native, vcnames, vcnames.Length, pushtotalk, (int)audioDevice, bitrate);
        }
        /// <summary>
        /// Converts hold and device to int. No other connect method in this class passes privacy,
        /// hold, muteMic or boxOn.
        /// </summary>
        public int ConnectToCh(string vcname, bool pushtotalk, bool privacyEnable, HoldTypeEnum hold, AudioDeviceTarget audioDevice, bool muteMic, bool boxOn) {
            return NativeApiConnectToChEx(_native, vcname, pushtotalk, privacyEnable, (int)hold, (int)audioDevice, muteMic, boxOn);
        }
        /// <summary>
        /// Without a remote id the call goes to NativeApiDisconnectFromCh, and the overload below
        /// uses the Ex entry point.
        /// </summary>
        public int DisconnectFromCh(string vcname, bool clearHold) {
            return NativeApiDisconnectFromCh(_native, vcname, clearHold);
        }
        /// <summary>
        /// remotepid lands between the channel and clearHold, matching the Ex import's order.
        /// </summary>
        public int DisconnectFromCh(string vcname, string remotepid, bool clearHold) {
            return NativeApiDisconnectFromChEx(_native, vcname, remotepid, clearHold);
        }
        /// <summary>
        /// Channel name and remote peer id pass through in the same order.
        /// </summary>
        public int ReconnectCh(string vcname, string remotepid) {
            return NativeApiReconnectCh(_native, vcname, remotepid);
        }
        /// <summary>
        /// The import marshals path as UTF-8, so no conversion is needed here.
        /// </summary>
        public int ConfigureRecording(bool enable, string path, bool isStereo, bool isC9W) {
            return NativeApiConfigureRecording(_native, enable, path, isStereo, isC9W);
        }
        /// <summary>
        /// Forwards the channel name and mute flag unchanged.
        /// </summary>
        public int SetGlobalFirmMute(string vcname, bool mute) {
            return NativeApiSetGlobalFirmMute(_native, vcname, mute);
        }
        /// <summary>
        /// Arguments go through in the order the import declares them.
        /// </summary>
        public int SendToPeer(string vcname, string rmt_peer_id, string rmt_socketid, string data) {
            return NativeApiSendToPeer(_native, vcname, rmt_peer_id, rmt_socketid, data);
        }

        public int SetUICallID(string vcname, string ucid, string ucts) {
            return NativeApiSetUICallID(_native, vcname, ucid, ucts);
        }
        public int SetDialNumber(string vcname, string dialNumber) {
            return NativeApiSetDialNumber(_native, vcname, dialNumber);
        }
        public int SetDialNumberOnly(string vcname, string dialNumber) {
            return NativeApiSetDialNumberOnly(_native, vcname, dialNumber);
        }
        public int SendDtmfDigits(string vcname, string digits) {
            return NativeApiSendDtmfDigits(_native, vcname, digits);
        }
        /// <summary>
        /// All six values are already ints, so nothing is converted.
        /// </summary>
        public int PlayTone(int dtmfEvent, int freq, int levelq15, int duration, int direction, int device) {
            return NativeApiPlayTone(_native, dtmfEvent, freq, levelq15, duration, direction, device);
        }

        /// <summary>
        /// An empty dictionary sends two empty arrays with a count of 0.
        /// </summary>
        public int SetMultipleChannelOutputVolume(System.Collections.Generic.Dictionary<string, float> channelVolumeDictionary) {
            // Names and volumes are filled in the same enumeration order, so index i in both
            // arrays refers to the same channel.
            string[] vcnames = new string[channelVolumeDictionary.Count];
            float[] volumes = new float[channelVolumeDictionary.Count];
            // For a dictionary {a: 0.5, b: 1.0}, both arrays get length 2, and whichever pair is
            // enumerated first lands at index 0 in both arrays.
            int i = 0;
            foreach (KeyValuePair<string, float> channelVolume in channelVolumeDictionary) {
                vcnames[i]=channelVolume.Key;
                volumes[i]=channelVolume.Value;
                i++;
            }
            // Both arrays share the count at SizeParamIndex 3, which is why they are built with
            // equal lengths.
            return NativeApiSetMultipleChannelOutputVolume(_native, vcnames, volumes, channelVolumeDictionary.Count);
        }
        /// <summary>
        /// Forwards the channel name and the float volume unchanged.
        /// </summary>
        public int SetChannelOutputVolume(string vcname, float volume) {
            return NativeApiSetChannelOutputVolume(_native, vcname, volume);
        }
        /// <summary>
        /// Left and right pass through in that order.
        /// </summary>
        public int SetOutputVolumePan(string vcname, float left, float right) {
            return NativeApiSetOutputVolumePan(_native, vcname, left, right);
        }
        /// <summary>
        /// The flag and device are passed through unchanged.
        /// </summary>
        public int SetLocalMonitor(bool enable, int device) {
            return NativeApiSetLocalMonitor(_native, enable, device);
        }
        /// <summary>
        /// Returns the native int as is.
        /// </summary>
        public int IsRemoteDesktop(bool state) {
            return NativeApiIsRemoteDesktop(_native, state);
        }
        /// <summary>
        /// These device-level setters and getters take the device as a raw int, unlike the connect
        /// methods, which take AudioDeviceTarget.
        /// </summary>
        public int SetMicVolume(int volume, int device) {
            return NativeApiSetMicVolume(_native, volume, device);
        }
        /// <summary>
        /// Returns the native int as is.
        /// </summary>
        public int GetMicVolume(int device) {
            return NativeApiGetMicVolume(_native, device);
        }
        /// <summary>
        /// The mute flag and device are passed through unchanged.
        /// </summary>
        public int SetSystemMicInputMute(bool mute, int device) {
            return NativeApiSetSystemMicInputMute(_native, mute, device);
        }
        /// <summary>
        /// volume, device and useHardwareVolume go through in the import's order.
        /// </summary>
        public int SetSpeakerVolume(int volume, int device, bool useHardwareVolume) {
            return NativeApiSetSpeakerVolume(_native, volume, device, useHardwareVolume);
        }
        /// <summary>
        /// Returns the native int as is, for the same device and useHardwareVolume pair the setter
        /// takes.
        /// </summary>
        public int GetSpeakerVolume(int device, bool useHardwareVolume) {
            return NativeApiGetSpeakerVolume(_native, device, useHardwareVolume);
        }
        /// <summary>
        /// Returns the native count unchanged.
        /// </summary>
        public int GetRecordThreadCount(int device) {
            return NativeApiGetRecordThreadCount(_native, device);
        }
        /// <summary>
        /// Returns the native count unchanged.
        /// </summary>
        public int GetPlaybackThreadCount(int device) {
            return NativeApiGetPlaybackThreadCount(_native, device);
        }
        /// <summary>
        /// Returns the channel's int level unchanged.
        /// </summary>
        public int GetChOutputLevel(string vcname) {
            return NativeApiGetChOutputLevel(_native, vcname);
        }
        /// <summary>
        /// filename reaches the import as UTF-8, and the start, loop and mix flags cross as single
        /// bytes.
        /// </summary>
        public int PlayFileAsMicrophone(bool start, int device, string filename, bool loop, bool mixWithMicrophone, float volume) {
            return NativeApiPlayFileAsMicrophone(_native, start, device, filename, loop, mixWithMicrophone, volume);
        }
        /// <summary>
        /// The int returned by the native start call is passed back as is.
        /// </summary>
        public int StartPlayFileLocally(int device, string filename, uint loop, float volume, bool enableCallback) {
            return NativeApiStartPlayFileLocally(_native, device, filename, loop, volume, enableCallback);
        }
        /// <summary>
        /// Stops playback by the device and handler pair. StopPlayFileLocallyEx needs only the
        /// handler.
        /// </summary>
        public int StopPlayFileLocally(int device, int handler) {
            return NativeApiStopPlayFileLocally(_native, device, handler);
        }
        /// <summary>
        /// Same arguments as StartPlayFileLocally, sent to the Ex entry point.
        /// </summary>
        public int StartPlayFileLocallyEx(int device, string filename, uint loop, float volume, bool enableCallback) {
            return NativeApiStartPlayFileLocallyEx(_native, device, filename, loop, volume, enableCallback);
        }
        /// <summary>
        /// Takes only the handler.
        /// </summary>
        public int StopPlayFileLocallyEx(int handler) {
            return NativeApiStopPlayFileLocallyEx(_native, handler);
        }
        /// <summary>
        /// The enable flag, float value and device go through unchanged.
        /// </summary>
        public int SetExtraMicGain(bool enable, float value, int device) {
            return NativeApiSetExtraMicGain(_native, enable, value, device);
        }
        /// <summary>
        /// The enable flag and device go through unchanged.
        /// </summary>
        public int PlayWizardAudioClip(bool enable, int device) {
            return NativeApiPlayWizardAudioClip(_native, enable, device);
        }
        /// <summary>
        /// Converts the function enum to int before the call.
        /// </summary>
        public sbyte[] PlayAudioHistory(Contracts.PlayAudioHistoryFunc function, int timeSec, float volume) {
            // The native call returns a buffer of size bytes that is copied and then freed here
            // with FreeHGlobal; a null pointer with a nonzero size would make Marshal.Copy throw.
            var ptr = NativeApiPlayAudioHistory(_native, (int)function, timeSec, volume, out IntPtr nativeSize);
            // The native size is pointer-sized, and ToInt32 needs it to fit in an int: in a 64-bit
            // process a value above int.MaxValue throws OverflowException.
            int size = nativeSize.ToInt32();
            var data = new byte[size];
            // The managed copy is made before the native buffer is freed, so the returned bytes do
            // not depend on native memory.
            Marshal.Copy(ptr, data, 0, size);
            Marshal.FreeHGlobal(ptr);
            // Each byte is reinterpreted as signed with no change in value range, so 200 becomes
            // -56.
            return Array.ConvertAll(data, b => (sbyte)b);
        }
        /// <summary>
        /// The url, user name and password pass through unchanged.
        /// </summary>
        public int AddStunServer(string url, string uname, string password) {
            return NativeApiAddStunServer(_native, url, uname, password);
        }
        /// <summary>
        /// Same arguments as AddStunServer, sent to the secure entry point.
        /// </summary>
        public int AddSecureStunServer(string url, string uname, string password) {
            return NativeApiAddSecureStunServer(_native, url, uname, password);
        }
        /// <summary>
        /// atten_dB passes through as an int. AddLocalUserId makes the same call keyed by a numeric
        /// id.
        /// </summary>
        public int AddLocalUserName(string uname, int atten_dB) {
            return NativeApiAddLocalUserName(_native, uname, atten_dB);
        }
        /// <summary>
        /// The id and attenuation pass through unchanged.
        /// </summary>
        public int AddLocalUserId(int id, int atten_dB) {
            return NativeApiAddLocalUserId(_native, id, atten_dB);
        }

        /// <summary>
        /// The channel name and flag pass through unchanged.
        /// </summary>
        public int PushToSignal(string vcname, bool enable) {
            return NativeApiPushToSignal(_native, vcname, enable);
        }
        /// <summary>
        /// The channel name and flag pass through unchanged.
        /// </summary>
        public int SetPrivacy(string vcname, bool enable) {
            return NativeApiSetPrivacy(_native, vcname, enable);
        }
        /// <summary>
        /// To this wrapper, control is an opaque ANSI string.
        /// </summary>
        public int setIceDebug(string vcname, string control) {
            return NativeApiSetIceDebug(_native, vcname, control);
        }
        /// <summary>
        /// The channel name and flag pass through unchanged.
        /// </summary>
        public int setEnableNack(string vcname, bool enable) {
            return NativeApiSetEnableNack(_native, vcname, enable);
        }
        /// <summary>
        /// The whole array is sent as the SFU channel set, with its length as count.
        /// </summary>
        public int UpdateSfuVcSet(string[] sfuArray) {
            // An empty array sends a count of 0, and a null array throws before the native call.
            return NativeApiAddSfuVC(_native, sfuArray, sfuArray.Length);
        }
        /// <summary>
        /// The channel and socket id pass through unchanged.
        /// </summary>
        public int UpdateSfuSocketId(string vcname, string socketId) {
            return NativeApiSetSfuSocketId(_native, vcname, socketId);
        }
        /// <summary>
        /// Neither bound is checked here, so min_port and max_port reach the engine exactly as
        /// given.
        /// </summary>
        public int SetUDPPortRange(int min_port, int max_port) {
            return NativeApiSetPortRange(_native, min_port, max_port);
        }
        /// <summary>
        /// Returns the native int but neither disposes this object nor clears the handle, so
        /// Dispose is still needed afterwards.
        /// </summary>
        public int Close(bool exit, string reason) {
            return NativeApiClose(_native, exit, reason);
        }
        /// <summary>
        /// Copies the five filter fields out of param and places the transmit filter type last.
        /// </summary>
        public void SetTrasmitFilter(C9FilterParams param, TransmitFilterType type) {
            NativeApiSetTransmitFilter(_native, param.enable, (int)param.type, param.fc, param.gaindB, param.Q, (int)type);
        }

        /// <summary>
        /// Same unpacking as SetTrasmitFilter, with a device int in place of the filter type.
        /// </summary>
        public void SetDetectDistortion(C9FilterParams param, int device) {
            NativeApiSetDetectDistortion(_native, param.enable, (int)param.type, param.fc, param.gaindB, param.Q, device);
        }
        /// <summary>
        /// Converts C9DumpType to int.
        /// </summary>
        public void SetDump(bool enable, C9DumpType type) {
            NativeApiSetDump(_native, enable, (int)type);
        }
        /// <summary>
        /// Decoding and freeing are left to PtrToStringUTF8Array, and the strings returned are
        /// managed copies.
        /// </summary>
        public string[] GetAudioInputDeviceNames() {
            var ptr = NativeApiGetAudioInputDeviceNames(_native, out int count);
            return PtrToStringUTF8Array(ptr, count);
        }
        /// <summary>
        /// Passes true for the input list. GetAudioOutputDevices is the same call with false.
        /// </summary>
        public WindowsAudioDevice[] GetAudioInputDevices() {
            var ptr = NativeApiGetAudioDevices(_native, true, out int count);
            // The native list alternates name and id, so count strings make count / 2 devices; an
            // odd trailing entry is dropped. For example, 6 strings give 3 devices from pairs
            // (0,1), (2,3), (4,5).
            string[] nameid = PtrToStringUTF8Array(ptr, count);
            WindowsAudioDevice[] result = new WindowsAudioDevice[count / 2];
            for (int i = 0; i < result.Length; i++) {
                // The odd-index string is the first constructor argument and the even-index string
                // the second, so entries 1 and 0 form device 0.
                WindowsAudioDevice device = new WindowsAudioDevice(nameid[2 * i + 1], nameid[2 * i]);
                result[i] = device;
            }
            return result;
        }
        /// <summary>
        /// Same decode and free path as GetAudioInputDeviceNames.
        /// </summary>
        public string[] GetAudioOutputDeviceNames() {
            var ptr = NativeApiGetAudioOutputDeviceNames(_native, out int count);
            return PtrToStringUTF8Array(ptr, count);
        }
        public WindowsAudioDevice[] GetAudioOutputDevices() {
            var ptr = NativeApiGetAudioDevices(_native, false, out int count);
            // This uses the same name and id pairing as GetAudioInputDevices, here for output
            // devices.
            string[] nameid = PtrToStringUTF8Array(ptr, count);
            WindowsAudioDevice[] result = new WindowsAudioDevice[count / 2];
            for (int i = 0; i < result.Length; i++) {
                WindowsAudioDevice device = new WindowsAudioDevice(nameid[2 * i + 1], nameid[2 * i]);
                result[i] = device;
            }
            return result;
        }
        /// <summary>
        /// Returns whatever the UTF-8 marshaler decoded from the native text, with input choosing
        /// the direction.
        /// </summary>
        public string GetDefaultAudioDevice(bool input) {
            return NativeApiGetDefaultAudioDevice(_native, input);
        }
        /// <summary>
        /// Returns the native level unchanged.
        /// </summary>
        public int GetAudioInputLevel(int device) {
            return NativeApiGetAudioInputLevel(_native, device);
        }
        /// <summary>
        /// Returns the native level unchanged.
        /// </summary>
        public int GetAudioOutputLevel(int device) {
            return NativeApiGetAudioOutputLevel(_native, device);
        }
        /// <summary>
        /// A null parameters array throws inside StringUTF8ArrayToPtr before anything is allocated.
        /// </summary>
        public int SetWebRtcOption(string[] parameters) {
            // The native call gets a const char** built here; it is freed right after the call
            // returns, so the engine must copy any option it wants to keep.
            var ptr = StringUTF8ArrayToPtr(parameters);
            // The result is held in ret so that the block is freed before returning, whatever the
            // engine answered.
            var ret = NativeApiSetWebRtcOption(_native, ptr, parameters.Length);
            FreeStringUTF8Array(ptr, parameters.Length);
            return ret;
        }
        /// <summary>
        /// device is converted to int and goes before the pointer block.
        /// </summary>
        public int SetAudioDeviceOptions(AudioDeviceTarget device, string[] parameters) {
            // The array is built and freed the same way as in SetWebRtcOption.
            var ptr = StringUTF8ArrayToPtr(parameters);
            var ret = NativeApiSetAudioDeviceOptions(_native, (int)device, ptr, parameters.Length);
            FreeStringUTF8Array(ptr, parameters.Length);
            return ret;
        }
        /// <summary>
        /// The channel, peer id and delay pass through unchanged.
        /// </summary>
        public int SetMinimumPlayoutDelay(string vcname, string rmt_peer_id, int delay_ms) {
            return NativeApiSetMinimumPlayoutDelay(_native, vcname, rmt_peer_id, delay_ms);
        }
        /// <summary>
        /// type becomes an int, and the stun fields and duration pass through.
        /// </summary>
        public int StartLoopbackTest(C9LoopbackTestType type, string stunUrl, string stununame, string password, int duration_ms) {
            return NativeApiStartLoopbackTest(_native, (int)type, stunUrl, stununame, password, duration_ms);
        }

        public string MoveToHandset(string vcname, int device) {
            NativeApiMoveToHandset(_native, vcname, device);
            // The native result code is dropped, and this method always returns an empty string.
            return "";
        }

        /// <summary>
        /// reportType is converted to int, and printFlag crosses as one byte.
        /// </summary>
        public string ReadCallStatistics(string vcname, ReportType reportType, bool printFlag) {
            // isLocal is always passed as false, so only non-local statistics are requested.
            return NativeApiReadCallStatistics(_native, vcname, (int)reportType, printFlag, false);
        }

        /// <summary>
        /// Returns the runtime-decoded ANSI string from the import.
        /// </summary>
        public string getPeerIceConnectionStatus(string vcname, string rmt_peer_id) {
            return NativeApiGetPeerIceConnectionStatus(_native, vcname, rmt_peer_id);
        }

        /// <summary>
        /// Converts the mode enum to int and keeps bitrate as given.
        /// </summary>
        public int SetBitrateControl(string vcname, C9BitrateCtrlMode mode, int bitrate) {
            return NativeApiSetBitrateControl(_native, vcname, (int)mode, bitrate);
        }

        /// <summary>
        /// param supplies every native argument except volume, which the caller passes separately,
        /// and the codec enum becomes text through CodecEnumToString.
        /// </summary>
        public int ConnectToMulticastCh(C9MulticastParam param, float volume) {
            // The talker table is flattened into an array of id and name pairs, whose length is
            // passed as count for SizeParamIndex 5.
            NativeApiUser[] talkers = new NativeApiUser[param.TalkerTable.Count];
            int i = 0;
            foreach (var talker in param.TalkerTable) {
                // Keys become user ids and values become names, so a table {7: "ops"} yields one
                // struct with userid 7 and username ops.
                talkers[i].userid = talker.Key;
                talkers[i].username = talker.Value;
                i++;
            }
            // talkers.Length fills the count slot at index 5 and matches the array just built.
            return NativeApiInitializeMulticastCh(_native, param.Vcname, param.Ip, param.RemotePort,
                talkers, talkers.Length, param.LocalIp, param.LocalPort, CodecEnumToString(param.Codec), param.EnableRecording, volume,
                param.MaxRecvChNum, param.MaxJitterBufferSize, (int)param.Type, param.Device);
        }
        /// <summary>
        /// Forwards only the channel name.
        /// </summary>
        public int DisconnectFromMulticastCh(string vcname) {
            return NativeApiDisconnectFromMulticastCh(_native, vcname);
        }
        /// <summary>
        /// The interval in seconds passes through unchanged.
        /// </summary>
        public int SetWebsocketHeartbeatSec(int timeSec) {
            return NativeApiSetWebsocketHeartbeatSec(_native, timeSec);
        }
        /// <summary>
        /// The device target becomes an int and record_only crosses as one byte, while the other
        /// values go through in the import's order.
        /// </summary>
        public int StartBeepToneService(int duration, int frequency, int level_dbm, int interval, long server_time_ms, AudioDeviceTarget audioDevice, bool record_only) {
            return NativeApiStartBeepToneService(_native, duration, frequency, level_dbm, interval, server_time_ms, (int)audioDevice, record_only);
        }
        /// <summary>
        /// The device target is converted to int.
        /// </summary>
        public int StopBeepToneService(AudioDeviceTarget audioDevice) {
            return NativeApiStopBeepToneService(_native, (int)audioDevice);
        }
        /// <summary>
        /// The import's attributes send filename as UTF-8 and vcname as ANSI.
        /// </summary>
        public int StartChToneService(string vcname, string filename, int level_dbm, int interval, long server_time_ms) {
            return NativeApiStartChToneService(_native, vcname, filename, level_dbm, interval, server_time_ms);
        }
        /// <summary>
        /// Forwards only the channel name.
        /// </summary>
        public int StopChToneService(string vcname) {
            return NativeApiStopChToneService(_native, vcname);
        }
        /// <summary>
        /// Forwards to NativeApiEnableBeepToneInSO with the level, local flag and mask in the same
        /// order.
        /// </summary>
        public int EnableBeepTone(int level_dbm, bool enable_local_beep, int type_mask) {
            return NativeApiEnableBeepToneInSO(_native, level_dbm, enable_local_beep, type_mask);
        }
        /// <summary>
        /// The 64-bit time passes through unchanged.
        /// </summary>
        public int UpdateNTPTime(long server_time_ms) {
            return NativeApiUpdateNTPTime(_native, server_time_ms);
        }
        /// <summary>
        /// The device int passes through unchanged.
        /// </summary>
        public int SetFirmLineDefaultAudioDevice(int device) {
            return NativeApiSetFirmLineDefaultAudioDevice(_native, device);
        }
        /// <summary>
        /// The four proxy values go through in the import's order.
        /// </summary>
        public int ConfigSharedPortAllocate(string proxyAddress, int proxyPort, string proxyUname, string proxyPassword) {
            return NativeApiConfigSharedPortAllocate(_native, proxyAddress, proxyPort, proxyUname, proxyPassword);
        }
        public int ConfigSharedPortAllocate() {
            // With no arguments, this call passes empty proxy fields and a zero port.
            return NativeApiConfigSharedPortAllocate(_native, "", 0, "", "");
        }
        /// <summary>
        /// The duration passes through unchanged.
        /// </summary>
        public int SetWebsocketTimeout(int duration) {
            return NativeApiSetWebsocketTimeout(_native, duration);
        }
        /// <summary>
        /// The flag and interval pass through unchanged.
        /// </summary>
        public int SetRecordingRotation(bool enable, int interval) {
            return NativeApiSetRecordingRotation(_native, enable, interval);
        }
        /// <summary>
        /// Converts the capacity enum to int.
        /// </summary>
        public int SetJitterCapacity(C9JitterCapacity capacity) {
            return NativeApiSetJitterCapacity(_native, (int)capacity);
        }
        /// <summary>
        /// The import handles the UTF-8 marshaling.
        /// </summary>
        public int SetCrashDumpPath(string path) {
            return NativeApiSetCrashDumpPath(_native, path);
        }
        /// <summary>
        /// Returns nothing, because the import has no result.
        /// </summary>
        public void MakeCrashDumpFile() {
            NativeApiMakeCrashDumpFile(_native);
        }
        /// <summary>
        /// Returns the native one-byte result as a managed bool.
        /// </summary>
        public bool IsAnyAudioConnected(string vcname) {
            return NativeApiIsAnyAudioConnected(_native, vcname);
        }
        public int SetNetworkIgnorePrefixs(string[] prefixs) {
            // The array is built and freed the same way as in SetWebRtcOption, and the prefixes
            // are passed as UTF-8.
            var ptr = StringUTF8ArrayToPtr(prefixs);
            // ret keeps the result so that the prefix block is freed before returning.
            var ret = NativeApiSetNetworkIgnorePrefixs(_native, ptr, prefixs.Length);
            FreeStringUTF8Array(ptr, prefixs.Length);
            return ret;
        }
        /// <summary>
        /// Converts the device target to int.
        /// </summary>
        public bool GetExclusiveMode(bool is_playback, AudioDeviceTarget device) {
            return NativeApiGetExclusiveMode(_native, is_playback, (int)device);
        }
        /// <summary>
        /// The interval, retry limit and flag pass through unchanged.
        /// </summary>
        public int ConfigureQosService(int interval, int max_reconnect, bool enable_discard_detection) {
            return NativeApiConfigureQosService(_native, interval, max_reconnect, enable_discard_detection);
        }
        /// <summary>
        /// All four identifiers pass through unchanged in the import's order.
        /// </summary>
        public void StartCdtConferece(string based, string target, string my_pid, string media_server_sid) {
            NativeApiStartCdtConferece(_native, based, target, my_pid, media_server_sid);
        }
        /// <summary>
        /// Same four identifiers and order as StartCdtConferece.
        /// </summary>
        public void LeaveCdtConference(string based, string target, string my_pid, string media_server_sid) {
            NativeApiLeaveCdtConference(_native, based, target, my_pid, media_server_sid);
        }
        /// <summary>
        /// Three identifiers, without a target.
        /// </summary>
        public void StopConference(string based, string my_pid, string media_server_sid) {
            NativeApiStopConference(_native, based, my_pid, media_server_sid);
        }
        /// <summary>
        /// mute comes first, then the four identifiers, exactly as the import declares them.
        /// </summary>
        public void MuteConferencePeer(bool mute, string target, string my_pid, string rmt_pid, string media_server_sid) {
            NativeApiMuteConferencePeer(_native, mute, target, my_pid, rmt_pid, media_server_sid);
        }
        /// <summary>
        /// The channel name and mute flag pass through unchanged.
        /// </summary>
        public void SetChannelMicMute(string vcname, bool mute) {
            NativeApiSetChannelMicMute(_native, vcname, mute);
        }
        /// <summary>
        /// type becomes an int, and the returned text is whatever the UTF-8 marshaler decoded.
        /// </summary>
        public string RotateRecording(C9RecButtonType type, int device) {
            return NativeApiRotateRecording(_native, (int)type, device);
        }
        /// <summary>
        /// Returns the decoded text for one channel.
        /// </summary>
        public string RotateRecordingChannelized(string vcname, int device) {
            return NativeApiRotateRecordingChannelized(_native, vcname, device);
        }
        /// <summary>
        /// Units follow the parameter names: kilobytes, hours and days.
        /// </summary>
        public void StartLogRotation(int fileSizeLimitKB, int rotationTimeHr, int storeTimeDay) {
            NativeApiStartLogRotation(_native, fileSizeLimitKB, rotationTimeHr, storeTimeDay);
        }
        /// <summary>
        /// The channel name and flag pass through unchanged.
        /// </summary>
        public void EnableRecordingForChannel(string vcname, bool enable) {
            NativeApiEnableRecordingForChannel(_native, vcname, enable);
        }
        public void SetTalkersForChannel(string vcname, Dictionary<int, string> talker_table) {
            // The same flattening is used as in ConnectToMulticastCh, with the user id as the key.
            NativeApiUser[] talkers = new NativeApiUser[talker_table.Count];
            int i = 0;
            foreach (var talker in talker_table) {
                talkers[i].userid = talker.Key;
                talkers[i].username = talker.Value;
                i++;
            }
            // talkers.Length is the count the import uses to size the array.
            NativeApiSetTalkersForSfuHoot(_native, vcname, talkers, talkers.Length);
        }
        /// <summary>
        /// Forwards the status text as ANSI.
        /// </summary>
        public int SetUserStatus(string status) {
            return NativeApiSetUserStatus(_native, status);
        }
        /// <summary>
        /// userIds.Length is passed as the count, and a null array throws before the native call.
        /// </summary>
        public int GetUsersStatus(string responseRef, string[] userIds) {
            return NativeApiGetUsersStatus(_native, responseRef, userIds, userIds.Length);
        }
        public void UpdateLocalUsers(Dictionary<string,int> users) {
            // Here the dictionary is keyed by username, the other way round from the talker
            // tables.
            NativeApiUser[] nUsers = new NativeApiUser[users.Count];
            int i = 0;
            foreach(var user in users) {
                // For {"ops": 7}, the struct gets username ops and userid 7.
                nUsers[i].username = user.Key;
                nUsers[i].userid = user.Value;
                i++;
            }
            // nUsers.Length fills the count at index 2.
            NativeApiUpdateLocalUsers(_native, nUsers, nUsers.Length);
        }
        /// <summary>
        /// servers.Length fills the count at index 2, and a null array throws before the native
        /// call.
        /// </summary>
        public int SetGlobalStunServers(C9StunServer[] servers, int probingIntervalSec) {
            // The native function returns nothing, so 0 is always returned no matter what the
            // result was.
            NativeApiSetGlobalStunServers(_native, servers, servers.Length, probingIntervalSec);
            return 0;
        }
        /// <summary>
        /// The flag passes through unchanged and the native int is returned.
        /// </summary>
        public int SetPreConfigurationFlag(ulong flag) {
            return NativeApiSetPreConfigurationFlag(_native, flag);
        }
        /// <summary>
        /// The sample rate passes through unchanged.
        /// </summary>
        public void SetAudioRecordingSampleRate(int sampleRate) {
            NativeApiSetAudioRecordingSampleRate(_native, sampleRate);
        }
        /// <summary>
        /// evt becomes an int, and msg passes as ANSI.
        /// </summary>
        public void ProcessAudioDeviceRedirectEvent(AudioDeviceRedirectEvent evt, string msg) {
            NativeApiProcessAudioDeviceRedirectEvent(_native, (int)evt, msg);
        }
        /// <summary>
        /// Converts ActiveClientState to int for the initial state.
        /// </summary>
        public void EnableActiveClientToggling(bool enable, ActiveClientState initial_state) {
            NativeApiEnableActiveClientToggling(_native, enable, (int)initial_state);
        }
        /// <summary>
        /// Converts ActiveClientState to int.
        /// </summary>
        public void SetActiveClientState(ActiveClientState state) {
            NativeApiSetActiveClientState(_native, (int)state);
        }
        /// <summary>
        /// policy is converted to int while device stays a raw int, and the one-byte result comes
        /// back as a bool.
        /// </summary>
        public bool SetAudioDevicePolicy(int device, AudioDevicePolicy policy) {
            return NativeApiSetAudioDevicePolicy(_native, device, (int)policy);
        }

        /// <summary>
        /// The event is raised from native threads, and subscribers must not block the engine
        /// callback.
        /// </summary>
        public event DotNetEventHandler OnEvent;
    }
}
