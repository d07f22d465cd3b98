/*
 * Wraps a native media virtual-channel library behind IVdiVirtualChannel, so callers can open a
 * channel, send and receive byte buffers, and query the client's address, ID and version. The
 * constructor opens the channel. When that succeeds it starts two background loops: one polls the
 * active protocol and reopens the channel when the protocol changes, and one waits on native
 * events to track the connection state. Write, read and reset share lockObj with the protocol
 * loop, so a handle is never closed while a native read or write is using it. Dispose or the
 * finalizer closes the handle and clears m_available, which ends both loops.
 */
using MineTra.Contracts;
using DrameNix.Common.Components.Logging;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace MineTra.Components.Gateway
{
    /// <summary>
    /// Citrix Virtual Channel C# Sample Library
    /// </summary>
    public class CtxVirtualChannel : IVdiVirtualChannel, IDisposable
    {
        /// <summary>
        /// Citrix Virtual Channel API Native C++ DLL 라이브러리 Import (ctxc9media.dll)
        /// </summary>
        private const string ImportedDllName = "ctxc9media.dll";

        /// <summary>
        /// Citrix VC DLL에서 Import 해 사용할 Method
        /// </summary>
        [DllImport(ImportedDllName, CallingConvention = CallingConvention.StdCall)]
        static extern IntPtr CtxC9MediaOpen();

        [DllImport(ImportedDllName, CallingConvention = CallingConvention.StdCall)]
        static extern void CtxC9MediaClose(IntPtr ctrPtr);

        /// <summary>
        /// The native function returns an ANSI string pointer, and the marshaler turns it into a
        /// .NET string.
        /// </summary>
        [DllImport(ImportedDllName, CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        static extern string CtxC9MediaGetClientAddress(IntPtr ctrPtr);

        [DllImport(ImportedDllName, CallingConvention = CallingConvention.StdCall)]
        static extern int CtxC9MediaGetMaxSize(IntPtr ctrPtr);

        [DllImport(ImportedDllName, CallingConvention = CallingConvention.StdCall)]
        static extern int CtxC9MediaWrite(IntPtr ctrPtr, IntPtr dataPtr, int size);

        [DllImport(ImportedDllName, CallingConvention = CallingConvention.StdCall)]
        static extern int CtxC9MediaRead(IntPtr ctrPtr, IntPtr dataPtr, int size, int timeout);

        /// <summary>
        /// This function and the ones below take no channel handle, so the monitor loops and
        /// GetClientID can call them while the channel is closed.
        /// </summary>
        [DllImport(ImportedDllName, CallingConvention = CallingConvention.StdCall)]
        static extern int CtxC9MediaGetConnectState();

        [DllImport(ImportedDllName, CallingConvention = CallingConvention.StdCall)]
        static extern int CtxC9MediaWaitEvent();

        [DllImport(ImportedDllName, CallingConvention = CallingConvention.StdCall)]
        static extern int CtxC9MediaGetActiveProtocol();

        [DllImport(ImportedDllName, CallingConvention = CallingConvention.StdCall)]
        static extern int CtxC9MediaGetSessionID();

        [DllImport(ImportedDllName, CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        static extern string CtxC9MediaGetClientID();

        /// <summary>
        /// Raised only from the protocol-monitor loop, on its worker thread, after the channel has
        /// been closed and possibly reopened.
        /// </summary>
        public event Action StateChange;

        /// <summary>
        /// 상수값
        /// </summary>
        const Int32 ReadTimeout = 5000; // ms
        const Int32 WriteTimeout = 2000; // ms

        /// <summary>
        /// file descriptor to Channel Object (must be temporary)
        /// </summary>
        private IntPtr m_instPtr;                   // 채널 Open 후 반환되는 포인터

        /// <summary>
        /// Channel 사용 가능 여부를 표시함
        /// </summary>
        private bool m_available;

        /// <summary>
        /// Filled by Open from the native library; ReadBuffer uses it as both its allocation size
        /// and its read limit.
        /// </summary>
        private Int32 m_maxsize;

        /// <summary>
        /// Stays -1 until Open succeeds; after that it changes only in Open and the
        /// connection-monitor loop.
        /// </summary>
        private int m_connectState = -1;            // CALLBACK_STATE
        private int m_activeProtocol = -1;          // CALLBACK_EVENT

        /// <summary>
        /// Guards the handle across Reset, the protocol loop, WriteBuffer and ReadBuffer, so
        /// closing and reopening never overlaps a native read or write.
        /// </summary>
        private readonly object lockObj = new object();

        /// <summary>
        /// Channel Client 생성자
        /// </summary>
        public CtxVirtualChannel()
        {
            // Open Channel
            Open();

            // If Open failed, m_available is false and no monitor loop starts, so both states keep
            // whatever Open left in them.
            if (m_available)
            {
                LogService.Instance?.Info($"Active Protocol is {m_activeProtocol}, State is {m_connectState}");

                // Active Protocol 을 감시하는 스레드를 생성
                System.Threading.Tasks.Task.Run(() =>
                {
                    while (m_available)
                    {
                        // Polls once per second, so a protocol change can take up to about a
                        // second to be seen and handled.
                        System.Threading.Thread.Sleep(1000);
                        int protocol = CtxC9MediaGetActiveProtocol();
                        if (m_activeProtocol != protocol)
                        {
                            lock (lockObj)
                            {
                                m_activeProtocol = protocol;
                                // Close(false) keeps m_available true, so this loop keeps running
                                // even when the new protocol is not 1 and the channel stays
                                // closed.
                                Close(false);
                                if (m_activeProtocol == 1)
                                {
                                    // Open also rereads the active protocol from native code,
                                    // which can overwrite the value just stored.
                                    Open();
                                }
                            }
                            LogService.Instance?.Info($"Active Protocol changed to {m_activeProtocol}");
                            StateChange?.Invoke();
                        }
                    }
                });

                // Connection 상태를 감시하는 스레드를 생성
                System.Threading.Tasks.Task.Run(() =>
                {
                    while (m_available)
                    {
                        // Blocks until the native library reports an event. A loop that has seen
                        // m_available cleared can still stay here until the next event arrives.
                        CtxC9MediaWaitEvent();
                        int state = CtxC9MediaGetConnectState();
                        if (m_connectState != state)
                        {
                            // Written without lockObj, so GetConnectState can return a value that
                            // is up to one event behind.
                            m_connectState = state;
                            LogService.Instance?.Info($"State changed to {m_connectState}");
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Channel Client 소멸자
        /// </summary>
        ~CtxVirtualChannel()
        {
            // The finalizer and Dispose both end in Close(true), so the native handle is released
            // even when Dispose is never called.
            Dispose(false);
        }

        /// <summary>
        /// IDisposable 인터페이스 구현
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // The handle is already closed at this point, so running the finalizer would only
            // repeat Close.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// IDisposable 인터페이스 implementation (Protected)
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Close Channel
            Close(true);
        }

        /// <summary>
        /// Channel을 Close -> Open
        /// </summary>
        public void Reset()
        {
            lock (lockObj)
            {
                // A reset happens only while the channel is marked available and protocol 1 is
                // active. A disposed channel is never reopened this way.
                if (IsAvailable())
                {
                    Close(false);
                    Open();
                }
            }
        }

        /// <summary>
        /// Channel Open
        /// </summary>
        private void Open()
        {
            // Native C++ DLL 을 불러와 Channel을 open
            try
            {
                // If any native call here throws, for example because the DLL or an entry point
                // cannot be found, the catch marks the channel unusable.
                m_instPtr = CtxC9MediaOpen();
                m_maxsize = CtxC9MediaGetMaxSize(m_instPtr);
                // This is set before the state queries below, but if one of them throws, the catch
                // sets it back to false.
                m_available = true;
                m_connectState = CtxC9MediaGetConnectState();
                m_activeProtocol = CtxC9MediaGetActiveProtocol();
            }
            catch (Exception ex)
            {
                // The handle obtained before the exception is dropped here without being passed to
                // CtxC9MediaClose.
                m_instPtr = IntPtr.Zero;
                m_available = false;
                var errmsg = $"Exception in opening Citrix Virtual Channel: {ex.Message}";
                LogService.Instance?.Error(ex, errmsg);
            }
        }

        /// <summary>
        /// Channel Close
        /// </summary>
        private void Close(bool disposing)
        {
            // The field is cleared before the native close, so IsReady turns false at once.
            var tempPtr = m_instPtr;
            m_instPtr = IntPtr.Zero;
            // When the channel is still marked available, the native close runs even if the handle
            // was already zero.
            if (tempPtr != IntPtr.Zero || m_available)
            {
                // Only a dispose clears m_available. A protocol-change close keeps it set, so the
                // loops keep running and Reset can still reopen the channel.
                if (disposing)
                {
                    m_available = false;
                }
                // Native C++ DLL close channel 호출
                CtxC9MediaClose(tempPtr);
            }
        }

        /// <summary>
        /// Channel Connection State.
        /// </summary>
        /// <returns>
        ///         State.ChannelStateConnected, 
        ///         State.ChannelStateReady, 
        ///         State.ChannelStateNotConnected, 
        ///         State.ChannelStateNotReady
        /// </returns>
        public int GetConnectState()
        {
            return m_connectState;
        }

        /// <summary>
        /// Get Citrix Active Protocol
        /// </summary>
        public int GetActiveProtocol()
        {
            return m_activeProtocol;
        }

        /// <summary>
        /// Channel 사용 가능 상태를 반환함
        /// </summary>
        /// <returns>true: available, false: unavailable</returns>
        public bool IsReady()
        {
            // Checks the live handle. IsAvailable checks the flag, which stays true across a
            // Close(false).
            return (m_instPtr != IntPtr.Zero && m_activeProtocol == 1);
        }

        /// <summary>
        /// Channel 사용 가능 여부를 반환함
        /// </summary>
        public bool IsAvailable()
        {
            return (m_available && m_activeProtocol == 1);
        }

        /// <summary>
        /// Ctx Session 프로그램을 실행함
        /// </summary>
        private string RunCtxSession(int sessionID)
        {
            try
            {
                // Runs the session helper hidden, with its standard output redirected, so this
                // method can read what it prints.
                Process process = new Process();
                process.StartInfo.FileName = "CtxSession.exe";
                process.StartInfo.Arguments = $"-v -s {sessionID}";
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.RedirectStandardOutput = true;
                if (!process.Start())
                {
                    return "";
                }
                // Reading all the output before waiting keeps the child from blocking on a full
                // output pipe. ReadToEnd returns only once the child closes its output.
                var result = process.StandardOutput.ReadToEnd();
                // After output ends, the method waits up to 3000 ms for the process to exit and
                // kills it if it has not.
                if (!process.WaitForExit(3000))
                {
                    process.Kill();
                }
                process.Dispose();
                return result;
            }
            catch (Exception ex)
            {
                LogService.Instance?.Error(ex, $"Exception in running CtxSession.exe -v -s {sessionID} : {ex.Message}");
                return "";
            }
        }

        /// <summary>
        /// 원격 IP Address 반환 (using CtxSession.exe)
        /// </summary>
        private string GetRemoteAddressFromCtxSession()
        {
            int sid = CtxC9MediaGetSessionID();
            // A session ID of zero or below is treated as failure and never reaches the helper
            // process.
            if (sid <= 0)
            {
                LogService.Instance?.Error($"Get SessionID failure with SessionID={sid}");
                return "";
            }

            var result = RunCtxSession(sid);
            var lines = result.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var line in lines)
            {
                // Splits on every colon. For a line "Remote Address : x:y" the parts are "Remote
                // Address ", " x" and "y", so only "x" is returned.
                var parts = line.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                // Returns the value from the first line whose label is exactly "Remote Address".
                // If no line matches, including empty output from a failed run, the method returns
                // "".
                if (parts.Length >= 2 && parts[0].Trim() == "Remote Address")
                {
                    return parts[1].Trim();
                }
            }
            return "";
        }

        /// <summary>
        /// 원격 IP Address 반환
        /// </summary>
        public string GetClientAddress()
        {
            // Returns "" unless the handle is open and protocol 1 is active.
            if (!IsReady())
            {
                return "";
            }

            var ipaddr = GetRemoteAddressFromCtxSession();
            // The helper's address takes priority. The native lookup runs only when the helper
            // returned nothing.
            if (ipaddr.Length > 0)
            {
                return ipaddr;
            }
            return CtxC9MediaGetClientAddress(m_instPtr);
        }

        /// <summary>
        /// Get Remote COmputer Name (Registry에 기록된 값)
        /// </summary>
        public string GetClientID()
        {
            if (!IsReady())
            {
                return "";
            }

            // This native call takes no handle, but it still runs only while the channel is ready.
            return CtxC9MediaGetClientID();
        }

        /// <summary>
        /// Registry에 기록된 Citrix Client Version을 반환함.
        /// </summary>
        public string GetClientVersion()
        {
            string version = "";
            try
            {
                // Chooses the 64-bit or 32-bit registry view to match the operating system, not
                // the bitness of the current process.
                var reg = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine,
                    Environment.Is64BitOperatingSystem ? Microsoft.Win32.RegistryView.Registry64 : Microsoft.Win32.RegistryView.Registry32);
                var subKey = reg.OpenSubKey("Software\\Citrix\\Ica\\Session");
                if (subKey != null)
                {
                    // If the key exists but has no ClientVersion value, GetValue gives null and
                    // this method returns null. A value that is not a string throws here, is
                    // caught, and leaves "".
                    version = (string)subKey.GetValue("ClientVersion");
                }
            }
            catch (Exception ex)
            {
                LogService.Instance?.Error(ex, $"Exception in reading Client Version from Registry : {ex.Message}");
            }
            return version;
        }

        /// <summary>
        /// Max[Send] Buffer Size 
        /// </summary>
        public int GetMaxSize()
        {
            // This is the value captured by the last successful Open, and it keeps that value
            // while the channel is closed.
            return m_maxsize;
        }

        /// <summary>
        /// Write to Citrix Virtual Channel
        /// </summary>
        /// <param name="buffer"></param>
        public bool WriteBuffer(byte[] buffer)
        {
            // 채널이 열렸는지를 확인한다.
            if (!IsReady())
            {
                // A null buffer reaches buffer.Length below, outside the try, so the exception
                // propagates to the caller.
                return false;
            }

            // to Marshal.Copy
            IntPtr ptrByteTrans = Marshal.AllocHGlobal(buffer.Length);
            try
            {
                // The data is copied to unmanaged memory before the lock is taken, so the copy
                // does not hold up other threads.
                Marshal.Copy(buffer, 0, ptrByteTrans, buffer.Length);
                lock (lockObj)
                {
                    // Checked again under the lock because the protocol loop may have closed the
                    // channel since the first check.
                    if (!IsReady())
                    {
                        return false;
                    }
                    int sent = CtxC9MediaWrite(m_instPtr, ptrByteTrans, buffer.Length);
                    // Succeeds only when the native layer reports every byte sent. A partial write
                    // returns false.
                    return (buffer.Length == sent);
                }
            }
            catch (Exception ex)
            {
                LogService.Instance?.Error(ex, $"Exception in WriteBuffer : {ex}");
                return false;
            }
            finally
            {
                Marshal.FreeHGlobal(ptrByteTrans);
            }
        }

        /// <summary>
        /// Read with Timeout
        /// </summary>
        /// <param name="timeout"></param>
        public byte[] ReadBuffer(int timeout = ReadTimeout)
        {
            // Check IsOpen
            if (!IsReady())
            {
                return null;
            }

            // To Marshal.Copy
            IntPtr ptrByteRecv = Marshal.AllocHGlobal(m_maxsize);
            try
            {
                int read;
                lock (lockObj)
                {
                    if (!IsReady())
                    {
                        return null;
                    }
                    // The lock is held for the whole native read, up to timeout ms (5000 by
                    // default), so writes, resets and protocol handling wait for it to finish.
                    read = CtxC9MediaRead(m_instPtr, ptrByteRecv, m_maxsize, timeout);
                }
                // A result of zero or below, whether from a timeout or a native failure, returns
                // null instead of an empty array.
                if (read > 0)
                {
                    var buffer = new byte[read];
                    // Only the bytes actually read are copied out. For example, reading 300 bytes
                    // into an m_maxsize buffer returns a 300-byte array.
                    Marshal.Copy(ptrByteRecv, buffer, 0, read);
                    return buffer;
                }
                return null;
            }
            catch (Exception ex)
            {
                LogService.Instance?.Error(ex, $"Exception in ReadBuffer : {ex}");
                return null;
            }
            finally
            {
                // The unmanaged buffer is freed on every path, including the early null return
                // inside the lock.
                Marshal.FreeHGlobal(ptrByteRecv);
            }
        }
    }
}
