/*
 * Wraps a native data-proxy factory in a managed, disposable object. The constructor copies two
 * managed callbacks into unmanaged memory, creates the factory, creates a client with the id
 * "proxy" and then registers the callback block as the observer. Native callbacks arrive at the
 * private handlers, which drop the id and raise OnSendToPeer or OnStatus with the type and text.
 * The configuration methods, StartProxy, StopProxy and OnMessageFromPeer pass the stored factory
 * handle to the matching native function, with null strings turned into empty ones. Dispose
 * unregisters the observer before destroying the factory, then frees the callback block.
 */
using System;
using System.Runtime.InteropServices;

namespace MineTra.Components.NativeAppBridge
{
    public partial class C9DataProxy : IDisposable
    {
        /// <summary>
        /// Subscribers get only the message type and content; the channel id from native code is
        /// discarded by the forwarding handlers.
        /// </summary>
        public delegate void CallbackEvent(string type, string str);
        public event CallbackEvent OnSendToPeer;
        public event CallbackEvent OnStatus;

        public C9DataProxy(int loglevel, string logdir, int port)
        {
            // The struct is kept in a field, so the delegates it references stay reachable as long
            // as this object is.
            _callbackDelegate = new DataProxyCallbackInterface
            {
                OnSendToPeer = OnSendToPeerCallback,
                OnStatus = OnStatusCallback
            };

            // The unmanaged block is sized to the struct's marshalled layout, and StructureToPtr
            // writes the two function pointers into it; this pointer is what the observer
            // registration receives.
            _callback = Marshal.AllocHGlobal(Marshal.SizeOf(_callbackDelegate));
            Marshal.StructureToPtr(_callbackDelegate, _callback, false);


            _factory = CreateDataProxyFactory(loglevel, NullToEmpty(logdir));
            // When the factory is zero, Dispose skips native teardown and only frees the callback
            // block allocated just above.
            if (_factory == IntPtr.Zero)
            {
                Dispose();
                throw new InvalidOperationException("CreateDataProxyFactory returned a null factory.");
            }

            // The id "proxy" is the same fixed id that OnMessageFromPeer sends, so incoming peer
            // messages go to this client.
            if (!DataProxyCreateClient(_factory, "proxy", port))
            {
                Dispose();
                throw new InvalidOperationException(string.Format("DataProxyCreateClient failed. port={0}", port));
            }

            // The observer is registered last, after the factory and client exist, so failed
            // construction never leaves a registered callback behind.
            DataProxyRegisterObserver(_factory, _callback);
        }

        public void Dispose()
        {
            // Each handle is reset to zero after release, so a second Dispose call finds nothing
            // to free.
            if (_factory != IntPtr.Zero)
            {
                // The observer is cleared before the factory is destroyed and the block freed, so
                // native code no longer holds a pointer to memory about to be released.
                DataProxyRegisterObserver(_factory, IntPtr.Zero);
                DestroyDataProxyFactory(_factory);
                _factory = IntPtr.Zero;
            }

            if (_callback != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(_callback);
                _callback = IntPtr.Zero;
            }
        }

        /// <summary>
        /// The id argument is ignored here and in OnStatusCallback.
        /// </summary>
        private void OnSendToPeerCallback(string id, string type, string str)
        {
            OnSendToPeer?.Invoke(type, str);
        }

        private void OnStatusCallback(string id, string type, string str)
        {
            OnStatus?.Invoke(type, str);
        }

        /// 设置公共Stun服务器
        /// @param url 服务器固定地址
        /// @param uname 服务器账户
        /// @param password 服务器密码
        public void AddStunServer(string url, string uname, string password)
        {
            // Null url, user name or password is sent as an empty string, so the native side never
            // receives a null pointer from these wrappers.
            DataProxyAddStunServer(_factory, NullToEmpty(url), NullToEmpty(uname), NullToEmpty(password));
        }

        /// 设置私有加密Stun服务器
        public void AddSecureStunServer(string url, string uname, string password)
        {
            DataProxyAddSecureStunServer(_factory, NullToEmpty(url), NullToEmpty(uname), NullToEmpty(password));
        }

        /// 设置代理
        /// @param ip 代理服务器ip地址
        /// @param port 代理服务器端口
        /// @param user 代理用户名
        /// @param password 代理用户密码
        public void SetProxy(string ip, int port, string user, string password)
        {
            DataProxySetProxy(_factory, NullToEmpty(ip), port, NullToEmpty(user), NullToEmpty(password));
        }

        /// 设置端口范围（不建议使用）
        /// @note 限定启动端口范围，只能启动放入此中的端口服务
        public void SetPortRange(int min_port, int max_port)
        {
            DataProxySetPortRange(_factory, min_port, max_port);
        }

        /// 设置网络忽略
        /// @param ignore_prefix 忽略的网卡列表
        /// @note 忽略某些网卡
        public void AddNetworkIgnorePrefixs(string ignore_prefix)
        {
            DataProxyAddNetworkIgnorePrefixs(_factory, NullToEmpty(ignore_prefix));
        }

        public void SetIceDebug(string state)
        {
            DataProxySetIceDebug(_factory, NullToEmpty(state));
        }


        /// 启动服务
        /// @param channelId 是否同时启动视频通道、视频通道中偶数通向主屏、奇数通向辅屏。
        public bool StartProxy(int channelId)
        {
            // The native start result is returned as it is; false is not turned into an exception.
            return DataProxyStart(_factory, channelId);
        }

        /// 停止服务
        public void StopProxy()
        {
            DataProxyStop(_factory);
        }


        /// 收到对端回复的信令时调用
        /// @note 收到Offer后发送Answer立刻调用此函数、发出Offer后收到Answer立刻调用此函数
        /// @note 有延时则可能会发生底层断开连接错误。
        /// @param type 收到对端发送的消息的类型
        /// @param message 收到对端发送的消息
        public void OnMessageFromPeer(string type, string message)
        {
            // Uses the fixed id "proxy", matching the client created in the constructor.
            DataProxyOnMessageFromPeer(_factory, "proxy", NullToEmpty(type), NullToEmpty(message));
        }

        /// <summary>
        /// Lets every string wrapper accept null by turning it into an empty string.
        /// </summary>
        private static string NullToEmpty(string value)
        {
            return value ?? string.Empty;
        }
    }
}
