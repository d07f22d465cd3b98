/*
 * Wraps a native media virtual channel over RDP. Open checks whether the session is remoteable,
 * then takes an instance handle, the maximum message size, the connect state and the active
 * protocol. If the channel is available at construction, two background tasks run while
 * m_available stays true. One polls the active protocol each second, reopens the handle when the
 * protocol changes and raises StateChange. The other blocks on the native wait call and records
 * connect-state changes. The write lock in Close keeps reads and writes from using a handle while
 * it is being closed.
 */
using MineTra.Contracts;
using DrameNix.Common.Components.Logging;
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;


namespace MineTra.Components.Gateway
{
    public class RdpVirtualChannel : IVdiVirtualChannel, IDisposable
    {
        private const string ImportedDllName = "rdpc9media.dll";
        /// <summary>
        /// Default timeout that ReadBuffer passes to the native read call.
        /// </summary>
        private const int ReadTimeout = 5000;
        private const int WriteTimeout = 2000;
        
        #region C Interface
        [DllImport(ImportedDllName, CallingConvention = CallingConvention.StdCall)]
        private static extern int RdpC9MediaRemoteable();

        [DllImport(ImportedDllName, CallingConvention = CallingConvention.StdCall)]
        private static extern IntPtr RdpC9MediaOpen();

        [DllImport(ImportedDllName, CallingConvention = CallingConvention.StdCall)]
        private static extern void RdpC9MediaClose(IntPtr ctrPtr);

        [DllImport(ImportedDllName, CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        private static extern string RdpC9MediaGetClientAddress(IntPtr ctrPtr);

        [DllImport(ImportedDllName, CallingConvention = CallingConvention.StdCall)]
        private static extern int RdpC9MediaGetMaxSize(IntPtr ctrPtr);

        [DllImport(ImportedDllName, CallingConvention = CallingConvention.StdCall)]
        private static extern int RdpC9MediaWrite(IntPtr ctrPtr, IntPtr dataPtr, int size);

        [DllImport(ImportedDllName, CallingConvention = CallingConvention.StdCall)]
        private static extern int RdpC9MediaRead(IntPtr ctrPtr, IntPtr dataPtr, int size, int timeout);

        [DllImport(ImportedDllName, CallingConvention = CallingConvention.StdCall)]
        private static extern int RdpC9MediaGetConnectState();

        [DllImport(ImportedDllName, CallingConvention = CallingConvention.StdCall)]
        private static extern int RdpC9MediaWaitEvent();

        [DllImport(ImportedDllName, CallingConvention = CallingConvention.StdCall)]
        private static extern int RdpC9MediaGetActiveProtocol();

        [DllImport(ImportedDllName, CallingConvention = CallingConvention.StdCall)]
        private static extern int RdpC9MediaGetSessionID();

        [DllImport(ImportedDllName, CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        private static extern string RdpC9MediaGetClientID();
        #endregion
        
        /// <summary>
        /// Raised on the protocol-poll task after a protocol change, outside lockObj.
        /// </summary>
        public event Action StateChange;

        private IntPtr m_instPtr;
        /// <summary>
        /// Stays at -1 until Open reads the native state, and also when the session is not
        /// remoteable.
        /// </summary>
        private int m_connectState = -1;
        /// <summary>
        /// A value above zero counts as an active protocol for IsReady and IsAvailable.
        /// </summary>
        private int m_activeProtocol = -1;
        /// <summary>
        /// Set by Open from the remoteable check and cleared by a failed Open or by Close(true).
        /// Clearing it ends both background loops.
        /// </summary>
        private bool m_available;
        /// <summary>
        /// The buffer size that ReadBuffer allocates and passes to the native read. It is zero
        /// until Open succeeds.
        /// </summary>
        private int m_maxsize;

        /// <summary>
        /// Serialises the close-and-reopen steps between the poll task and Reset.
        /// </summary>
        private readonly object lockObj = new object();
        /// <summary>
        /// Close takes the write lock, while WriteBuffer and ReadBuffer take the read lock around
        /// their native calls.
        /// </summary>
        private readonly ReaderWriterLockSlim handleLock = new ReaderWriterLockSlim();

        public RdpVirtualChannel()
        {
            // Open runs synchronously, so m_available is known before the code decides whether to
            // start the loops.
            Open();

            if (m_available)
            {
                LogService.Instance?.Info($"Active Protocol is {m_activeProtocol}, State is {m_connectState}");

                Task.Run(() =>
                {
                    while (m_available)
                    {
                        Thread.Sleep(1000);

                        var activeProtocol = RdpC9MediaGetActiveProtocol();

                        // For example, if the protocol goes from 2 to 0, the handle is closed and
                        // not reopened. IsReady then stays false until the protocol turns positive
                        // again.
                        if (m_activeProtocol != activeProtocol)
                        {
                            lock (lockObj)
                            {
                                m_activeProtocol = activeProtocol;
                                // Close(false) leaves m_available set, so both loops keep running
                                // across the reopen.
                                Close(false);

                                if (m_activeProtocol > 0)
                                {
                                    // Open reads m_activeProtocol again from the native side.
                                    Open();
                                }
                            }

                            LogService.Instance?.Info($"Active Protocol changed to {m_activeProtocol}");

                            StateChange?.Invoke();
                        }
                    }
                });

                Task.Run(() =>
                {
                    while (m_available)
                    {
                        // Blocks in native code until an event arrives, then reads the connect
                        // state without taking either lock.
                        RdpC9MediaWaitEvent();

                        var state = RdpC9MediaGetConnectState();

                        if (m_connectState != state)
                        {
                            m_connectState = state;
                            LogService.Instance?.Info($"State changed to {m_connectState}");
                        }
                    }
                });
            }
        }
        
        ~RdpVirtualChannel()
        {
            // The finalizer passes false, but Dispose(bool) ignores the flag and always closes
            // with Close(true).
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Close(true) clears m_available, so both background loops exit after their current
            // iteration.
            Close(true);
        }

        public void Reset()
        {
            lock (lockObj)
            {
                // Reset does nothing unless the channel is available and the protocol is positive.
                if (IsAvailable())
                {
                    Close(false);
                    Open();
                }
            }
        }

        private void Open()
        {
            try
            {
                // A non-zero result means remoteable. When it is zero, the handle, size and state
                // fields keep their previous values.
                m_available = RdpC9MediaRemoteable() != 0;

                if (m_available == false)
                {
                    LogService.Instance?.Info("Current session is not RDP remoteable");
                    return;
                }

                m_instPtr = RdpC9MediaOpen();
                m_maxsize = RdpC9MediaGetMaxSize(m_instPtr);
                m_connectState = RdpC9MediaGetConnectState();
                m_activeProtocol = RdpC9MediaGetActiveProtocol();
            }
            catch (Exception e)
            {
                // Any exception from the native calls, such as a missing DLL, leaves the channel
                // unavailable instead of escaping the constructor.
                m_instPtr = IntPtr.Zero;
                m_available = false;

                var message = $"Exception in opening Citrix Virtual Channel: {e.Message}";

                LogService.Instance?.Error(e, message);
            }
        }

        private void Close(bool disposing)
        {
            handleLock.EnterWriteLock();
            try
            {
                // The handle is set to zero before the native close, so readers that get the lock
                // afterwards see zero.
                var instPtr = m_instPtr;

                m_instPtr = IntPtr.Zero;

                if (instPtr != IntPtr.Zero || m_available)
                {
                    // Only Close(true) clears availability, so the reopen paths keep the
                    // background loops alive.
                    if (disposing)
                        m_available = false;

                    RdpC9MediaClose(instPtr);
                }
            }
            finally
            {
                handleLock.ExitWriteLock();
            }
        }

        public int GetConnectState()
        {
            return m_connectState;
        }

        public int GetActiveProtocol()
        {
            return m_activeProtocol;
        }

        public bool IsReady()
        {
            // Requires a live handle, whereas IsAvailable checks the flag instead. As a result,
            // IsAvailable can be true between a close and a reopen.
            return m_instPtr != IntPtr.Zero && m_activeProtocol > 0;
        }

        public bool IsAvailable()
        {
            return m_available && m_activeProtocol > 0;
        }

        public string GetClientAddress()
        {
            if (IsReady() == false)
            {
                // Returns an empty string rather than null when the channel is not ready.
                return "";
            }

            return RdpC9MediaGetClientAddress(m_instPtr);
        }

        public string GetClientID()
        {
            if (IsReady() == false)
            {
                return "";
            }

            return RdpC9MediaGetClientID();
        }

        public string GetClientVersion()
        {
            return "";
        }

        public int GetMaxSize()
        {
            return m_maxsize;
        }

        public bool WriteBuffer(byte[] buffer)
        {
            if (IsReady() == false)
            {
                return false;
            }

            // The native write takes a pointer, so the bytes are copied into unmanaged memory,
            // which is freed in finally.
            var srcPtr = Marshal.AllocHGlobal(buffer.Length);

            try
            {
                Marshal.Copy(buffer, 0, srcPtr, buffer.Length);
                handleLock.EnterReadLock();
                // The handle is checked again under the read lock, because Close may have zeroed
                // it after IsReady. In that case -1 makes the result false.
                var sentSize = m_instPtr == IntPtr.Zero ? -1 : RdpC9MediaWrite(m_instPtr, srcPtr, buffer.Length);

                // Only a complete write counts as success; a partial write returns false.
                return buffer.Length == sentSize;
            }
            catch (Exception e)
            {
                LogService.Instance?.Error(e, $"Exception in WriteBuffer : {e}");
                return false;
            }
            finally
            {
                // The lock check is needed because Marshal.Copy can throw before the read lock is
                // entered.
                if (handleLock.IsReadLockHeld) handleLock.ExitReadLock();
                Marshal.FreeHGlobal(srcPtr);
            }
        }

        /// <summary>
        /// Returns null when the channel is not ready, when the read result is zero or negative, or
        /// on an exception. Otherwise it returns a new array sized to the bytes read.
        /// </summary>
        public byte[] ReadBuffer(int timeout = ReadTimeout)
        {
            if (IsReady() == false)
            {
                return null;
            }

            // Allocates m_maxsize bytes, the largest message size the native side reported.
            var dstPtr = Marshal.AllocHGlobal(m_maxsize);

            try
            {
                handleLock.EnterReadLock();
                // A zeroed handle yields 0, which returns null.
                var getSize = m_instPtr == IntPtr.Zero ? 0 : RdpC9MediaRead(m_instPtr, dstPtr, m_maxsize, timeout);

                if (getSize <= 0)
                {
                    return null;
                }

                var buff = new byte[getSize];
                Marshal.Copy(dstPtr, buff, 0, getSize);

                return buff;
            }
            catch (Exception e)
            {
                LogService.Instance?.Error(e, $"Exception in ReadBuffer : {e}");
                return null;
            }
            finally
            {
                if (handleLock.IsReadLockHeld) handleLock.ExitReadLock();
                Marshal.FreeHGlobal(dstPtr);
            }
        }
    }
}
