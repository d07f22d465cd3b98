namespace C9CloudHub.Contracts
{
    /// <summary>
    /// How a device joins the service: with matching firmware, or with a firmware version
    /// warning, in which case only the logo is shown.
    /// </summary>
    public enum CloudHubDeviceConnectMode
    {
        NoWarning,
        Warning,

        Insertion = NoWarning,
        Standard = NoWarning
    }
}
