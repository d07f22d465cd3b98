namespace C9RemoteContracts.Model
{
    /// <summary>
    /// State of the link to the remote (CTI) controller. Disconnected is first, so it is the
    /// state a new controller starts in.
    /// </summary>
    public enum ConnectionState
    {
        Disconnected,
        Connecting,
        Connected,
        ConnectedAndReady,
        Established,
        FailedAuthentication,
        Disconnecting,
        Closing,
        Closed
    }
}
