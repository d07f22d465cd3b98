/*
 * Declares the native side of the data proxy. It defines the callback struct, the fields for the
 * factory handle and the unmanaged callback block, and cdecl P/Invoke entry points in the
 * NativeAppBridge library. Each entry point shown except CreateDataProxyFactory takes the factory
 * handle as its first argument. Most strings are marshalled as ANSI LPStr, while the log directory
 * and the ignore-prefix list use a custom UTF-8 marshaler. Boolean results are read as one byte.
 * The constructor and Dispose in the other half of the class decide when these fields are set and
 * cleared.
 */
using System;
using System.Runtime.InteropServices;

namespace MineTra.Components.NativeAppBridge
{
    public partial class C9DataProxy : System.IDisposable
    {
        /// <summary>
        /// With default sequential layout, the field order fixes the offsets that StructureToPtr
        /// writes: OnSendToPeer first, OnStatus second. Reordering the fields swaps which pointer
        /// sits at each slot of the block passed to DataProxyRegisterObserver.
        /// </summary>
        private struct DataProxyCallbackInterface
        {
            /// 调用回调发送到对端
            /// @param id 本端DataChannelId
            /// @param type 消息的类型/成功/失败/中断
            /// @param str 发送的消息内容
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CallbackEvent OnSendToPeer;
            /// 调用回调处理状态/异常等回调
            /// @param id 本端DataChannelId
            /// @param type 设备错误类型
            /// @param str 返回的发送的消息内容
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public CallbackEvent OnStatus;

            /// <summary>
            /// Cdecl, with three ANSI string arguments, so the marshaller converts each incoming
            /// char pointer into a managed string before the wrapper method runs.
            /// </summary>
            [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
            public delegate void CallbackEvent([MarshalAs(UnmanagedType.LPStr)] string id,
                                               [MarshalAs(UnmanagedType.LPStr)] string type,
                                               [MarshalAs(UnmanagedType.LPStr)] string str);
        }

        /// <summary>
        /// Placeholder value that the constructor replaces with a struct pointing at the instance
        /// handlers.
        /// </summary>
        private DataProxyCallbackInterface _callbackDelegate = new DataProxyCallbackInterface();
        /// <summary>
        /// Unmanaged copy of _callbackDelegate; zero before allocation and after Dispose frees it.
        /// </summary>
        private IntPtr _callback = IntPtr.Zero;


        /// <summary>
        /// Opaque native factory handle; zero means not created yet or already destroyed, and
        /// Dispose checks this before doing native teardown.
        /// </summary>
        private IntPtr _factory = IntPtr.Zero;
        /// <summary>
        /// Library name resolved by the platform loader; every import in this class uses it.
        /// </summary>
        private const String DllName = "NativeAppBridge";

        /// <summary>
        /// The log directory uses the UTF-8 custom marshaler rather than LPStr, so non-ANSI path
        /// characters can be passed. A zero return is treated as failure by the constructor.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr CreateDataProxyFactory(int log_level,
            [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "MineTra.Components.NativeAppBridge.Utf8StringMarshaler")] string log_dir);

        /// <summary>
        /// Called only from Dispose, after the observer has been cleared.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern void DestroyDataProxyFactory(IntPtr factory);

        /// <summary>
        /// The I1 return marshalling reads a one-byte C++ bool. Without it, the default four-byte
        /// Win32 BOOL marshalling would be used.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool DataProxyCreateClient(IntPtr factory,
            [MarshalAs(UnmanagedType.LPStr)] string id,
            int port);

        /// <summary>
        /// Same signature as DataProxyCreateClient: an id string plus a port.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool DataProxyCreateServer(IntPtr factory,
            [MarshalAs(UnmanagedType.LPStr)] string id,
            int port);

        /// 数据代理事件回调
        /// @param callback 回调类
        /// @note 数据代理发送发送到对端  OnSendToPeer(string id,string type,string str)
        /// @note 数据代理状态处理 OnStatus(string id,string type,string str)
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern void DataProxyRegisterObserver(IntPtr factory, IntPtr callback);

        /// 设置公共Stun服务器
        /// @param url 服务器固定地址
        /// @param uname 服务器账户
        /// @param password 服务器密码
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern void DataProxyAddStunServer(IntPtr factory,
            [MarshalAs(UnmanagedType.LPStr)] string url,
            [MarshalAs(UnmanagedType.LPStr)] string uname,
            [MarshalAs(UnmanagedType.LPStr)] string password);

        /// 设置私有加密Stun服务器
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern void DataProxyAddSecureStunServer(IntPtr factory,
            [MarshalAs(UnmanagedType.LPStr)] string url,
            [MarshalAs(UnmanagedType.LPStr)] string uname,
            [MarshalAs(UnmanagedType.LPStr)] string password);

        /// 设置代理
        /// @param ip 代理服务器ip地址
        /// @param port 代理服务器端口
        /// @param user 代理用户名
        /// @param password 代理用户密码
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern void DataProxySetProxy(IntPtr factory,
            [MarshalAs(UnmanagedType.LPStr)] string ip, int port,
            [MarshalAs(UnmanagedType.LPStr)] string user,
            [MarshalAs(UnmanagedType.LPStr)] string password);
        /// 设置端口范围（不建议使用）
        /// @note 限定启动端口范围，只能启动放入此中的端口服务
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern void DataProxySetPortRange(IntPtr factory, int min_port, int max_port);

        /// 设置网络忽略
        /// @param ignore_prefix 忽略的网卡列表
        /// @note 忽略某些网卡
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern void DataProxyAddNetworkIgnorePrefixs(IntPtr factory,
            [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "MineTra.Components.NativeAppBridge.Utf8StringMarshaler")] string ignore_prefix);

        /// <summary>
        /// The state string is passed as ANSI text with no conversion.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern void DataProxySetIceDebug(IntPtr factory,
            [MarshalAs(UnmanagedType.LPStr)] string state);


        /// 启动服务
        /// @param channelId 是否同时启动视频通道、视频通道中偶数通向主屏、奇数通向辅屏。
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool DataProxyStart(IntPtr factory, int channelId);

        /// 停止服务
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern void DataProxyStop(IntPtr factory);


        /// 收到对端回复的信令时调用
        /// @note 收到Offer后发送Answer立刻调用此函数、发出Offer后收到Answer立刻调用此函数
        /// @note 有延时则可能会发生底层断开连接错误。
        /// @param type 收到对端发送的消息的类型
        /// @param message 收到对端发送的消息
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern void DataProxyOnMessageFromPeer(IntPtr factory,
            [MarshalAs(UnmanagedType.LPStr)] string id,
            [MarshalAs(UnmanagedType.LPStr)] string type,
            [MarshalAs(UnmanagedType.LPStr)] string message);
    }
}
