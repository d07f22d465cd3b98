namespace C9CloudHub.Contracts
{
    /// <summary>
    /// Firmware upgrade stages shown on the console while it is updated.
    /// </summary>
    public enum FirmwareStatus
    {
        Begin,
        DownloadEthernet,
        DownloadSerial,
        DownloadAssets,
        Completed,
        Unusable,

        Upgrading = Begin,
        Upgraded = Completed,
        UpgradeFailed = Unusable
    }
}
