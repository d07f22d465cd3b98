using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading.Tasks;
using MineTra.Contracts;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Events;
using Newtonsoft.Json;

namespace MineTra.Components.Gateway
{
    /// <summary>
    /// A process-wide facade over one virtual channel provider, picked when the type is first used.
    /// </summary>
    public class VdiVirtualChannel
    {
        private class C9CtxVersionCmd
        {
            public Int32 Command { get; set; }
            public String Version { get; set; }
        }

        /// <summary>
        /// The request carries the caller's port. The reply's PingSetup flag says whether its
        /// PingPort is meaningful.
        /// </summary>
        private class C9CtxPingSetupCmd
        {
            public Int32 Command { get; set; }
            public String Version { get; set; }
            public Int32 PingPort { get; set; }
            public bool PingSetup { get; set; }
        }

        /// <summary>
        /// Command 3 is used only by Restart.
        /// </summary>
        private class C9CtxRestartCmd
        {
            private string sessionId = "";
            public Int32 Command { get; set; }
            public bool EnableDebug { get; set; }

            public string SessionId //Addition after citrix mismatch after machine restart or event warm interrupt
            {
                get { return sessionId; }
                set { sessionId = value; }
            }
        }

        /// <summary>
        /// Restricts binary deserialization to the expected type and plain value types
        /// </summary>
        internal sealed class ExpectedTypeBinder : SerializationBinder
        {
            private readonly Type _expectedType;

            public ExpectedTypeBinder(Type expectedType)
            {
                _expectedType = expectedType;
            }

            /// <summary>
            /// Accepts the expected type, or value types from its assembly or from the core
            /// library. Anything else throws, and ReadObjectFromBinary turns that into null. A null
            /// expected type rejects every payload.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (_expectedType != null)
                {
                    Type type = Type.GetType($"{typeName}, {assemblyName}", false);
                    if (type != null &&
                        (type == _expectedType ||
                         (type.IsValueType &&
                          (type.Assembly == _expectedType.Assembly || type.Assembly == typeof(object).Assembly))))
                    {
                        return type;
                    }
                }

                throw new SerializationException($"Unexpected type in binary payload: {typeName}");
            }
        }

        /// <summary>
        /// Built when the type initializes, so the provider probe in the constructor runs then,
        /// once per process.
        /// </summary>
        private static readonly VdiVirtualChannel instance = new VdiVirtualChannel();

        /// <summary>
        /// One value per process, sent with every Restart command.
        /// </summary>
        public static readonly string SessionID = Guid.NewGuid().ToString();

        /// <summary>
        /// Default Read timeout in milliseconds
        /// </summary>
        public const int ReadTimeout = 5000;

        /// <summary>
        /// Write Read / timeout in milliseconds
        /// </summary>
        public const int WriteTimeout = 2000;
        /// <summary>
        /// This is the RDP provider when it reports available, otherwise the Citrix provider, even
        /// if that one is not available either.
        /// </summary>
        private IVdiVirtualChannel m_provider;

        /// <summary>
        /// Hides the default constructors
        /// </summary>
        protected VdiVirtualChannel()
        {
            // Initializes to rdp implementation type by default
            m_provider = new RdpVirtualChannel();

            // if it's not rdp type, then use citrix type.
            if (!m_provider.IsAvailable())
                m_provider = new CtxVirtualChannel();
        }
        /// <summary>
        /// Retrieve the static instance of singleton
        /// </summary>
        public static VdiVirtualChannel Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Reset the environment to its first state
        /// </summary>
        public void Reset()
        {
            m_provider.Reset();
        }

        /// <summary>
        /// Get the current active protocol used
        /// </summary>
        /// <returns></returns>
        public int GetActiveProtocol()
        {
            return m_provider.GetActiveProtocol();
        }

        /// <summary>
        /// Get current connection state
        /// </summary>
        /// <returns></returns>
        public int GetConnectState()
        {
            return m_provider.GetConnectState();
        }

        /// <summary>
        /// Get the current client address
        /// </summary>
        /// <returns></returns>
        public string GetClientAddress()
        {
            return m_provider.GetClientAddress();
        }

        /// <summary>
        /// Get the currently assigned client ID
        /// </summary>
        /// <returns></returns>
        public string GetClientID()
        {
            return m_provider.GetClientID();
        }

        /// <summary>
        /// Get the current client version
        /// </summary>
        /// <returns></returns>
        public string GetClientVersion()
        {
            return m_provider.GetClientVersion();
        }

        /// <summary>
        /// Get the MaxSize of the dvc read buffer
        /// </summary>
        /// <returns></returns>
        public int GetMaxSize()
        {
            return m_provider.GetMaxSize();
        }

        /// <summary>
        /// Returns true if the virtual channel is ready
        /// </summary>
        /// <returns></returns>
        public bool IsReady()
        {
            return m_provider.IsReady();
        }

        /// <summary>
        /// Returns true if the virtual channel is available
        /// </summary>
        /// <returns></returns>
        public bool IsAvailable()
        {
            return m_provider.IsAvailable();
        }

        public event Action StateChange
        {
            // Handlers attach to the provider itself, so they follow whichever provider was
            // chosen.
            add { m_provider.StateChange += value; }
            remove { m_provider.StateChange -= value; }
        }

        /// <summary>
        /// This sends a request to get version to the Citrix/RDP client
        /// a 'GetVersion' command object is sent and the client should
        /// reply with acommand object containing version number.
        /// </summary>
        /// <param name="timeout">The timeout in milliseconds used when sending / waiting for a reply.</param>
        public string GetVersion(int timeout = ReadTimeout)
        {
            // When the channel is not ready, nothing is sent.
            if (!IsReady())
                return null;

            C9CtxVersionCmd info = new C9CtxVersionCmd { Command = 0 };

            // The write and the read run on a pool task, and Wait bounds the whole exchange at
            // timeout + WriteTimeout, 7000 ms by default. If the wait gives up, the task keeps
            // running.
            if (!Task.Run(() =>
            {
                if (WriteObjectAsJson(info, typeof(C9CtxVersionCmd)))
                    info = (C9CtxVersionCmd) ReadObjectFromJson(typeof(C9CtxVersionCmd), timeout);
                else
                    info = null;
            }).Wait(TimeSpan.FromMilliseconds(timeout + WriteTimeout)))
            {
                LogService.Instance?.Error("GetVersion: JSON operations timed out.");
                return null;
            }

            // Null means the write failed or no parsable reply came.
            if (info == null)
                return null;
            LogService.Instance?.Info("Version is " + info.Version);
            return info.Version;
        }

        /// <summary>
        /// Returns a string representing the version of the remote virtual channel service, null otherwise.
        /// Send UDP port or expect to receive UDP port from dvc
        /// </summary>
        /// <param name="pingPort"></param>
        /// <param name="timeout">The timeout in milliseconds used when sending / waiting for a reply.</param>
        /// <returns></returns>
        public string PingSetup(ref int pingPort, int timeout = ReadTimeout)
        {
            if (!IsReady())
                return null;

            // Command 0 is shared with GetVersion. The caller's port is sent, with PingSetup set
            // to false on the request.
            C9CtxPingSetupCmd info = new C9CtxPingSetupCmd { Command = 0, PingPort = pingPort, PingSetup = false };

            if (!Task.Run(() =>
            {
                if (WriteObjectAsJson(info, typeof(C9CtxPingSetupCmd)))

                    info = (C9CtxPingSetupCmd) ReadObjectFromJson(typeof(C9CtxPingSetupCmd), timeout);
                else
                    info = null;
            }).Wait(TimeSpan.FromMilliseconds(timeout + WriteTimeout)))
            {
                LogService.Instance?.Error("PingSetup: JSON operations timed out.");
                return null;
            }

            if (info == null)
                return null;

            LogService.Instance?.Info("Version is " + info.Version);
            // pingPort is updated only when a reply arrived. When the client's reply has PingSetup
            // set to false, the port becomes -1, and VdiModeService then skips the reachability
            // test.
            if (!info.PingSetup)
                pingPort = -1;
            else
                pingPort = info.PingPort;

            return info.Version;
        }

        /// <summary>
        /// This sends a request to restart the Citrix app.
        /// a 'Restart' command object is sent and the client should
        /// restart the Citrix app.
        /// </summary>
        /// <param name="enableDebug">Flag to enable debug logging</param>
        public bool Restart(bool enableDebug = false)
        {
            if (!IsReady())
                return false;

            C9CtxRestartCmd info = new C9CtxRestartCmd { Command = 3, EnableDebug = enableDebug, SessionId = SessionID };
            bool ret = false;

            // Only the write is awaited, because Restart does not expect a reply.
            if (!Task.Run(() =>
            {
                ret = WriteObjectAsJson(info, typeof(C9CtxRestartCmd));
            }).Wait(TimeSpan.FromMilliseconds(WriteTimeout)))
            {
                LogService.Instance?.Error("Restart: Write operations timed out.");
                return false;
            }

            return ret;
        }

        /// <summary>
        /// This encodes and writes a UTF8 string to the virtual channel
        /// followed by a NULL byte (0x00) to indicate end of message.
        /// </summary>
        /// <param name="str">UTF8 string to be written.</param>
        /// <returns>True if success, false if failure.</returns>
        public bool WriteString(string str)
        {
            if (!IsReady())
                return false;

            try
            {
                int numBytes = UTF8Encoding.UTF8.GetByteCount(str);
                // An empty string writes nothing and returns false. A null string throws, and the
                // catch returns false.
                if (numBytes <= 0)
                    return false;

                // pad there with a NULL character to indicate end of message.
                byte[] buffer = new byte[numBytes + 1];
                int numReallyWritten = UTF8Encoding.UTF8.GetBytes(str, 0, str.Length, buffer, 0);
                // The extra slot holds the 0x00 terminator. GetBytes fills exactly numBytes, so
                // the terminator lands in the last slot.
                buffer[numReallyWritten] = 0x00;

                return m_provider.WriteBuffer(buffer);
            }
            catch (Exception ex)
            {
                LogService.Instance?.Error(ex, $"Exception in WriteString : {ex}");
                return false;
            }
        }

        public bool WriteObjectAsJson(object obj, Type objType)
        {
            if (!IsReady())
                return false;

            try
            {
                var jsonSerializer = new JsonSerializer();
                var textWriter = new StringWriter();
                jsonSerializer.Serialize(textWriter, obj);
                return WriteString(textWriter.ToString());
            }
            catch (Exception ex)
            {
                LogService.Instance?.Error(ex, $"Exception in WriteObjectAsJson : {ex}");
                return false;
            }
        }

        //For struct serialization
        public bool WriteObjectAsBinary(object obj, Type objType)
        {
            if (!IsReady())
                return false;

            try
            {
                var bf = new BinaryFormatter();
                var ms = new MemoryStream();
                bf.Serialize(ms, obj);

                byte[] buffer = ms.ToArray();
                return m_provider.WriteBuffer(buffer);
            }
            catch (Exception ex)
            {
                LogService.Instance?.Error(ex, $"Exception in WriteObjectAsBinary : {ex}");
                return false;
            }
        }

        public string ReadString(int timeout = ReadTimeout)
        {
            try
            {
                byte[] buffer = m_provider.ReadBuffer(timeout);

                if ((buffer == null) || (buffer.Length == 0))
                    return null;

                int numBytes = buffer.Length;
                // Strips one trailing terminator, if present, before decoding.
                if (buffer[numBytes - 1] == 0x00)
                    numBytes--;

                return UTF8Encoding.UTF8.GetString(buffer, 0, numBytes);
            }
            catch (Exception ex)
            {
                LogService.Instance?.Error(ex, $"Exception in ReadString : {ex}");
                return null;
            }
        }

        public object ReadObjectFromJson(Type objType, int timeout = ReadTimeout)
        {
            try
            {
                string buffer = ReadString(timeout);

                // An empty message gives null rather than a deserialized default.
                if ((buffer == null) || (buffer.Length == 0))
                    return null;

                var jsonSerializer = new JsonSerializer();
                var textReader = new StringReader(buffer);
                return jsonSerializer.Deserialize(textReader, objType);
            }
            catch (Exception ex)
            {
                LogService.Instance?.Error(ex, $"Exception in ReadObjectFromJson : {ex}");
                return null;
            }
        }

        //For struct/object serialization
        public object ReadObjectFromBinary(Type objType, int timeout = ReadTimeout)
        {
            try
            {
                byte[] buffer = m_provider.ReadBuffer(timeout);

                if ((buffer == null) || (buffer.Length == 0))
                    return null;

                // The binder limits which types may appear in the payload. A rejected type throws
                // here and comes back as null.
                BinaryFormatter bf = new BinaryFormatter { Binder = new ExpectedTypeBinder(objType) };
                var ms = new MemoryStream(buffer);
                return bf.Deserialize(ms);
            }
            catch (Exception ex)
            {
                LogService.Instance?.Error(ex, $"Exception in ReadObjectFromBinary : {ex}");
                return null;
            }
        }
    }
}
