namespace MineTra.Contracts
{
    /// Listener for receiving events from RPC client
    public interface C9RpcClientListener
    {
        /// <summary>
        /// Called by the RPC client with a callback name and its content string.
        /// </summary>
        void OnMediaCallback(string name, string content);

        void OnHidDeviceData(int device, byte[] data);
    }
}
