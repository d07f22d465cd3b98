/*
 * Wraps a native virtual-channel library as a process-wide singleton that sends and receives
 * strings, bytes, binary-serialised objects and a few JSON commands over one channel handle. The
 * static constructor creates the only instance. Its constructor opens the channel and, if that
 * succeeds, starts two background loops. One polls the active protocol every second and closes and
 * reopens the handle when it changes; the other waits on native events and records the connect
 * state. Every read and write first checks IsReady and makes its native call under lockObj, so a
 * reopen cannot swap the handle during a transfer.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Win32;
using Newtonsoft.Json;

using DrameNix.Common.Components;
using DrameNix.Common.Components.Logging;
using DrameNix.Contracts;
using C9Logging.Contracts;

namespace MineTra.Components.Gateway
{
    public partial class CtxC9Media : IDisposable
    {
        #region Variables Definition
        /// <summary>
        /// Raised by the protocol-polling loop after the handle has been closed, and reopened if
        /// the new protocol is 1.
        /// </summary>
        public event Action StateChange;

        private static readonly CtxC9Media instance;

        private const string ImportedDllName = "ctxc9media.dll";
        [DllImport(ImportedDllName, CallingConvention = CallingConvention.StdCall)]
        private static extern IntPtr CtxC9MediaOpen();
        [DllImport(ImportedDllName, CallingConvention = CallingConvention.StdCall)]
        private static extern void CtxC9MediaClose(IntPtr ctrPtr);
        [DllImport(ImportedDllName, CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        private static extern string CtxC9MediaGetClientAddress(IntPtr ctrPtr);
        [DllImport(ImportedDllName, CallingConvention = CallingConvention.StdCall)]
        private static extern int CtxC9MediaGetMaxSize(IntPtr ctrPtr);
        [DllImport(ImportedDllName, CallingConvention = CallingConvention.StdCall)]
        private static extern int CtxC9MediaWrite(IntPtr ctrPtr, IntPtr dataPtr, int size);
        [DllImport(ImportedDllName, CallingConvention = CallingConvention.StdCall)]
        private static extern int CtxC9MediaRead(IntPtr ctrPtr, IntPtr dataPtr, int size, int timeout);
        [DllImport(ImportedDllName, CallingConvention = CallingConvention.StdCall)]
        private static extern int CtxC9MediaGetConnectState();
        [DllImport(ImportedDllName, CallingConvention = CallingConvention.StdCall)]
        private static extern int CtxC9MediaWaitEvent();
        [DllImport(ImportedDllName, CallingConvention = CallingConvention.StdCall)]
        private static extern int CtxC9MediaGetActiveProtocol();
        [DllImport(ImportedDllName, CallingConvention = CallingConvention.StdCall)]
        private static extern int CtxC9MediaGetSessionID();
        [DllImport(ImportedDllName, CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        private static extern string CtxC9MediaGetClientID();

        /// <summary>
        /// Native channel handle; zero while closed, which makes IsReady false.
        /// </summary>
        private IntPtr m_instPtr;
        /// <summary>
        /// Default read timeout in milliseconds; the JSON commands wait this plus WriteTimeout,
        /// 7000 ms by default.
        /// </summary>
        private const int ReadTimeout = 5000;
        private const int WriteTimeout = 2000;

        /// <summary>
        /// Stays true through Close(false), so the background loops keep running. Only a failed
        /// Open or Close(true) clears it, which ends both loops after their current pass.
        /// </summary>
        private bool m_available = false;
        /// <summary>
        /// Largest transfer size reported by the library; every read allocates exactly this many
        /// bytes.
        /// </summary>
        private int m_maxsize = 0;

        #endregion Variables Definition

        #region Singleton Implementation
        public static CtxC9Media Instance
        {
            get { return instance; }
        }

        static CtxC9Media() 
        {
            instance = new CtxC9Media();
        }
        #endregion Singleton Implementation

        #region Constructor/Destructor
        /// <summary>
        /// Both stay -1 until Open reads them from the library.
        /// </summary>
        private int m_connectState = -1;
        private int m_activeProtocol = -1;
        /// <summary>
        /// Serialises native reads and writes against the close-and-reopen done by the polling loop
        /// and by Reset.
        /// </summary>
        private readonly object lockObj = new object();
        protected CtxC9Media()
        {
            Open();

            // The loops start only if the first Open succeeded. A later change to a protocol other
            // than 1 leaves the handle closed until the protocol returns to 1.
            if (m_available)
            {
                Task.Run(() => {
                    while (m_available)
                    {
                        Thread.Sleep(1000);
                        int activeProtocol = CtxC9MediaGetActiveProtocol();
                        if (m_activeProtocol != activeProtocol)
                        {
                            lock(lockObj)
                            {
                                m_activeProtocol = activeProtocol;
                                // Close(false) drops the handle but leaves m_available set, so
                                // both loops survive the protocol change.
                                Close(false);
                                if (m_activeProtocol == 1)
                                {
                                    Open();
                                }
                            }

                            LogService.Instance?.Info("Active Protocol changed to " + m_activeProtocol.ToString());
                            StateChange?.Invoke();
                        }
                    }
                });
                Task.Run(() => {
                    while (m_available)
                    {
                        // Blocks in the library until it reports an event, then reads the connect
                        // state; this loop never takes lockObj or touches the handle.
                        CtxC9MediaWaitEvent();
                        int connectState = CtxC9MediaGetConnectState();
                        if (m_connectState != connectState)
                        {
                            m_connectState = connectState;
                            LogService.Instance?.Info("State changed to " + m_connectState.ToString());
                        }
                    }
                });
            }
        }

        /// <summary>
        /// The finalizer and Dispose both end in Close(true), so either one stops the background
        /// loops and releases the handle.
        /// </summary>
        ~CtxC9Media()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            Close(true);
        }

        /// <summary>
        /// Reopens the handle only while the channel is available and the protocol is 1; otherwise
        /// does nothing.
        /// </summary>
        public void Reset()
        {
            lock (lockObj)
            {
                if (IsAvailable())
                {
                    Close(false);
                    Open();
                }
            }
        }

        /// <summary>
        /// On success, refreshes the handle, max size, connect state and protocol. Any exception,
        /// such as the native library failing to load, leaves the handle zero and m_available
        /// false.
        /// </summary>
        private void Open()
        {
            try
            {
                m_instPtr = CtxC9MediaOpen();
                m_maxsize = CtxC9MediaGetMaxSize(m_instPtr);
                m_available = true;
                m_connectState = CtxC9MediaGetConnectState();
                m_activeProtocol = CtxC9MediaGetActiveProtocol();
                LogService.Instance?.Info("Active Protocol is " + m_activeProtocol.ToString() + ", State is " + m_connectState.ToString());
            }
            catch (Exception e)
            {
                m_instPtr = IntPtr.Zero;
                m_available = false;

                string message = "Exception in opening Citrix Virtual Channel: " + e.Message;
                LogService.Instance?.Error(e, message);
            }
        }

        /// <summary>
        /// The field is cleared before the native close, so IsReady turns false at once. The native
        /// close still runs with a zero handle when m_available is true; disposing decides whether
        /// m_available is cleared.
        /// </summary>
        private void Close(bool disposing)
        {
            IntPtr instPtr = m_instPtr;
            m_instPtr = IntPtr.Zero;

            if ((instPtr != IntPtr.Zero) || (m_available == true))
            {
                if (disposing == true)
                {
                    m_available = false;
                }
                CtxC9MediaClose(instPtr);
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

        /// <summary>
        /// Ready needs an open handle and protocol 1. IsAvailable needs only m_available and
        /// protocol 1, so it stays true between a Close(false) and the next Open.
        /// </summary>
        public bool IsReady()
        {
            return ((m_instPtr != IntPtr.Zero) && (m_activeProtocol == 1));
        }

        public bool IsAvailable()
        {
            return ((m_available == true) && (m_activeProtocol == 1));
        }

        /// <summary>
        /// Runs CtxSession.exe in verbose mode for the session and returns its standard output, or
        /// an empty string if it cannot start or an exception occurs. Output is read to the end
        /// before waiting, because waiting first could block while the child fills the redirected
        /// pipe. The process is killed if it has not exited within 3000 ms after that.
        /// </summary>
        private string RunCtxSession(int sessionID)
        {
            try
            {
                Process process = new Process();
                process.StartInfo.FileName = "CtxSession.exe";
                process.StartInfo.Arguments = "-v -s " + sessionID.ToString();
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.RedirectStandardOutput = true;
                if (process.Start() == false)
                {
                    return "";
                }
                else
                {
                    string output = process.StandardOutput.ReadToEnd();
                    if (process.WaitForExit(3000) == false)
                    {
                        process.Kill();
                    }
                    process.Dispose();
                    return output;
                }
            }
            catch (Exception e)
            {
                LogService.Instance?.Error(e, string.Format("Exception in running CtxSession.exe -v -s {0} : {1}", sessionID, e.Message));
            }
            return "";
        }

        /// <summary>
        /// Returns the trimmed text after the first colon on a line whose text before that colon is
        /// "Remote Address"; for "Remote Address : abc" this gives "abc". Every colon splits the
        /// line, so only the segment before any second colon is returned. A non-positive session ID
        /// or no matching line gives an empty string.
        /// </summary>
        private string GetRemoteAddressFromCtxSession()
        {
            int sessionID = CtxC9MediaGetSessionID();
            if (sessionID <= 0)
            {
                LogService.Instance?.Error(string.Format("Get SessionID failure with SessionID={0}", sessionID));
                return "";
            }

            string[] output = RunCtxSession(sessionID).Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var line in output)
            {
                string[] info = line.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                if (info.Length >= 2)
                {
                    if (info[0].Trim() == "Remote Address")
                    {
                        return info[1].Trim();
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// Prefers the address from CtxSession.exe and falls back to the library's value only when
        /// that is empty; returns empty when not ready.
        /// </summary>
        public string GetClientAddress()
        {
            if (IsReady() == false)
            {
                return "";
            }

            string clientAddress = GetRemoteAddressFromCtxSession();
            if (clientAddress.Length > 0)
            {
                return clientAddress;
            }

            clientAddress = CtxC9MediaGetClientAddress(m_instPtr);
            return clientAddress;
        }

        public string GetClientID()
        {
            if (IsReady() == false)
            {
                return "";
            }

            return CtxC9MediaGetClientID();
        }

        /// <summary>
        /// Reads ClientVersion from the registry view that matches the OS bitness. Returns empty if
        /// the key is missing or reading throws, and null if the key exists without that value.
        /// </summary>
        public string GetClientVersion()
        {
            string clientVersion = "";

            try
            {
                int nWow = Environment.Is64BitOperatingSystem ? (int)RegistryView.Registry64 : (int)RegistryView.Registry32;
                RegistryKey rkService = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, (RegistryView)nWow).OpenSubKey("Software\\Citrix\\Ica\\Session");
                if (rkService != null)
                {
                    clientVersion = (string)rkService.GetValue("ClientVersion");
                }
            }
            catch (Exception e)
            {
                LogService.Instance?.Error(e, "Exception in reading Client Version from Registry : " + e.Message);
            }

            return clientVersion;
        }
        
        /// <summary>
        /// Request and reply shapes for the JSON commands; each reply is read into the same type
        /// that was sent.
        /// </summary>
        private class C9CtxVersionCmd
        {
            public int Command { get; set; }
            public string Version { get; set; }
        }
        private class C9CtxPingSetupCmd
        {
            public int Command { get; set; }
            public string Version { get; set; }
            public int PingPort { get; set; }
            public bool PingSetup { get; set; }
        }
        private class C9CtxRestartCmd
        {
            public int Command { get; set; }
            public bool EnableDebug { get; set; }
        }

        public int GetMaxSize()
        {
            return m_maxsize;
        }

        /// <summary>
        /// Sends command 0 and waits up to timeout plus WriteTimeout for both the write and the
        /// read. If the write fails, obj is still the request, whose Version is null, so null is
        /// returned. A timeout or a null reply also gives null.
        /// </summary>
        public string GetVersion(int timeout = ReadTimeout)
        {
            if (IsReady() == false)
            {
                return null;
            }

            C9CtxVersionCmd obj = new C9CtxVersionCmd();

            obj.Command = 0;

            if (!Task.Run(() => {
                if (WriteObjectAsJson(obj, typeof(C9CtxVersionCmd)))
                {
                    obj = (C9CtxVersionCmd)ReadObjectFromJson(typeof(C9CtxVersionCmd), timeout);
                }
            }).Wait(TimeSpan.FromMilliseconds(timeout + WriteTimeout)))
            {
                LogService.Instance?.Error("GetVersion: JSON operations timed out.", new Loggers[] { default(Loggers), Loggers.Db });
                return null;
            }

            if (obj == null)
            {
                return null;
            }

            LogService.Instance?.Info("Version is " + obj.Version, new Loggers[] { default(Loggers), Loggers.Db });

            return obj.Version;
        }

        /// <summary>
        /// Sends command 0 with the caller's port, then sets pingPort from the reply: -1 when the
        /// reply's PingSetup is false, otherwise the reply's port. If the write fails, obj is still
        /// the request with PingSetup false, so pingPort becomes -1 and null is returned. A timeout
        /// or a null reply returns null and leaves pingPort unchanged.
        /// </summary>
        public string PingSetup(ref int pingPort, int timeout = ReadTimeout)
        {
            if (IsReady() == false)
            {
                return null;
            }

            C9CtxPingSetupCmd obj = new C9CtxPingSetupCmd();

            obj.Command = 0;
            obj.PingPort = pingPort;
            obj.PingSetup = false;

            if (!Task.Run(() => {
                if (WriteObjectAsJson(obj, typeof(C9CtxPingSetupCmd)))
                {
                    obj = (C9CtxPingSetupCmd)ReadObjectFromJson(typeof(C9CtxPingSetupCmd), timeout);
                }
            }).Wait(TimeSpan.FromMilliseconds(timeout + WriteTimeout)))
            {
                LogService.Instance?.Error("PingSetup: JSON operations timed out.", new Loggers[] { default(Loggers), Loggers.Db });
                return null;
            }

            if (obj == null)
            {
                return null;
            }

            LogService.Instance?.Info("Version is " + obj.Version, new Loggers[] { default(Loggers), Loggers.Db });

            if (obj.PingSetup == false)
            {
                pingPort = -1;
            }
            else
            {
                pingPort = obj.PingPort;
            }

            return obj.Version;
        }

        /// <summary>
        /// Sends command 3 without reading a reply. Returns false when not ready, when the write
        /// fails, or when the write does not finish within WriteTimeout.
        /// </summary>
        public bool Restart(bool enableDebug = false)
        {
            if (IsReady() == false)
            {
                return false;
            }

            C9CtxRestartCmd obj = new C9CtxRestartCmd();

            obj.Command = 3;
            obj.EnableDebug = enableDebug;

            bool ret = false;

            if (!Task.Run(() => {
                ret = WriteObjectAsJson(obj, typeof(C9CtxRestartCmd));
            }).Wait(TimeSpan.FromMilliseconds(WriteTimeout)))
            {
                LogService.Instance?.Error("Restart: Write operations timed out.");
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Sends the UTF-8 bytes plus one terminating zero byte, so "abc" goes out as 4 bytes.
        /// Success means the library reported writing all of them.
        /// </summary>
        public bool WriteString(string str)
        {
            if (IsReady() == false)
            {
                return false;
            }

            byte[] array = Encoding.UTF8.GetBytes(str);
            int length = array.Length + 1;
            IntPtr intPtr = Marshal.AllocHGlobal(length);
            try
            {
                Marshal.Copy(array, 0, intPtr, array.Length);
                Marshal.WriteByte(intPtr, array.Length, 0);
                int num;
                lock (lockObj)
                {
                    num = CtxC9MediaWrite(m_instPtr, intPtr, length);
                }
                return (length == num);
            }
            catch (Exception e)
            {
                LogService.Instance?.Error(e, string.Format("Exception in WriteString : {0}", e));
                return false;
            }
            finally
            {
                Marshal.FreeHGlobal(intPtr);
            }
        }

        /// <summary>
        /// Sends the bytes unchanged with no terminator; returns true only when the library reports
        /// writing the whole length.
        /// </summary>
        public bool WriteBuffer(byte[] buffer)
        {
            if (IsReady() == false)
            {
                return false;
            }

            IntPtr intPtr = Marshal.AllocHGlobal(buffer.Length);
            try
            {
                Marshal.Copy(buffer, 0, intPtr, buffer.Length);
                int num;
                lock (lockObj)
                {
                    num = CtxC9MediaWrite(m_instPtr, intPtr, buffer.Length);
                }
                return (buffer.Length == num);
            }
            catch (Exception e)
            {
                LogService.Instance?.Error(e, string.Format("Exception in WriteBuffer : {0}", e));
                return false;
            }
            finally
            {
                Marshal.FreeHGlobal(intPtr);
            }
        }

        /// <summary>
        /// Serialises obj with BinaryFormatter and sends the bytes through WriteBuffer;
        /// serialisation errors are logged and return false.
        /// </summary>
        public bool WriteObjectAsBinary(object obj, Type objType)
        {
            if (IsReady() == false)
            {
                return false;
            }

            try
            {
                BinaryFormatter bf = new BinaryFormatter();
                MemoryStream ms = new MemoryStream();
                bf.Serialize(ms, obj);
                byte[] buffer = ms.ToArray();
                return WriteBuffer(buffer);
            }
            catch (Exception e)
            {
                LogService.Instance?.Error(e, string.Format("Exception in WriteObjectAsBinary : {0}", e));
                return false;
            }
        }

        /// <summary>
        /// Reads one message of up to m_maxsize bytes into unmanaged memory. A count of zero or
        /// less, as from a timeout or error, gives null.
        /// </summary>
        public string ReadString(int timeout = ReadTimeout)
        {
            if (IsReady() == false)
            {
                return null;
            }

            IntPtr intPtr = Marshal.AllocHGlobal(m_maxsize);
            try
            {
                int num;
                lock (lockObj)
                {
                    num = CtxC9MediaRead(m_instPtr, intPtr, m_maxsize, timeout);
                }
                if (num <= 0)
                {
                    return null;
                }

                // Drops a single trailing zero byte, so a message sent by WriteString as "abc"
                // plus zero reads back as "abc".
                if (Marshal.ReadByte(intPtr, num - 1) == 0)
                {
                    num--;
                }

                byte[] array = new byte[num];
                Marshal.Copy(intPtr, array, 0, num);
                return Encoding.UTF8.GetString(array);
            }
            catch (Exception e)
            {
                LogService.Instance?.Error(e, string.Format("Exception in ReadString : {0}", e));
                return null;
            }
            finally
            {
                Marshal.FreeHGlobal(intPtr);
            }
        }

        /// <summary>
        /// Reads the same way as ReadString but returns the raw bytes, including any trailing zero.
        /// </summary>
        public byte[] ReadBuffer(int timeout = ReadTimeout)
        {
            if (IsReady() == false)
            {
                return null;
            }

            IntPtr intPtr = Marshal.AllocHGlobal(m_maxsize);
            try
            {
                int num;
                lock (lockObj)
                {
                    num = CtxC9MediaRead(m_instPtr, intPtr, m_maxsize, timeout);
                }
                if (num <= 0)
                {
                    return null;
                }

                byte[] array = new byte[num];
                Marshal.Copy(intPtr, array, 0, num);
                return array;
            }
            catch (Exception e)
            {
                LogService.Instance?.Error(e, string.Format("Exception in ReadBuffer : {0}", e));
                return null;
            }
            finally
            {
                Marshal.FreeHGlobal(intPtr);
            }
        }

        /// <summary>
        /// Reads one buffer and deserialises it with a binder built from objType, which controls
        /// how type names in the stream are resolved. An empty read or a deserialisation error
        /// gives null.
        /// </summary>
        public object ReadObjectFromBinary(Type objType, int timeout = ReadTimeout)
        {
            byte[] buffer = ReadBuffer(timeout);
            if (buffer == null || buffer.Length == 0)
            {
                return null;
            }

            try
            {
                BinaryFormatter bf = new BinaryFormatter();
                MemoryStream ms = new MemoryStream(buffer);
                bf.Binder = new VdiVirtualChannel.ExpectedTypeBinder(objType);
                return bf.Deserialize(ms);
            }
            catch (Exception e)
            {
                LogService.Instance?.Error(e, string.Format("Exception in ReadObjectFromBinary : {0}", e));
                return null;
            }
        }
        #endregion Constructor/Destructor
    }
}
