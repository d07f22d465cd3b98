using System;

namespace MineTra.Contracts
{
    /// <summary>
    /// For intercepting virtual channel traffic.
    /// </summary>
    /// <seealso cref="System.IDisposable" />
    public interface IVdiVirtualChannel : IDisposable {
        /// <summary>
        /// Occurs when [state change].
        /// </summary>
        event Action StateChange;

        /// <summary>
        /// Resets this instance.
        /// May fails if the last Open is unclosed.
        /// </summary>
        void Reset();
        /// <summary>
        /// Gets the active protocol.
        /// </summary>
        /// <returns>
        /// 0:stream，1:udp，2:tcp
        /// </returns>
        int GetActiveProtocol();
        /// <summary>
        /// Gets the state of the connect.
        /// </summary>
        /// <returns>
        /// 0:channelinit，1:connecting，2:connected
        /// </returns>
        int GetConnectState();
        /// <summary>
        /// Gets the client address.
        /// </summary>
        /// <returns>The ip address</returns>
        string GetClientAddress();
        /// <summary>
        /// Gets the client identifier.
        /// </summary>
        /// <returns>The random port when start</returns>
        string GetClientID();
        /// <summary>
        /// Gets the client version.
        /// </summary>
        /// <returns>The version value</returns>
        string GetClientVersion();
        /// <summary>
        /// Gets the maximum size of the channels.
        /// </summary>
        /// <returns>Returns value when send to VDI server.</returns>
        int GetMaxSize();

        /// <summary>
        /// Determines whether this instance is ready.
        /// </summary>
        /// <returns></returns>
        bool IsReady();
        /// <summary>
        /// Determines whether this instance is available.
        /// </summary>
        /// <returns></returns>
        bool IsAvailable();

        /// <summary>
        /// Write the specified buffer
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <returns></returns>
        bool WriteBuffer(byte[] buffer);

        /// <summary>
        /// Reads the buffer.
        /// Waits The specified timeout (Ms).
        /// </summary>
        /// <param name="timeout">The timeout.</param>
        /// <returns></returns>
        byte[] ReadBuffer(int timeout);
    }
}
