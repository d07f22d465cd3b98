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

        // The stages the gateway upgrade (the RPC controller) steps each unit through.
        Initialise,
        ApplyingCpu,
        ApplyingLcd1,
        ApplyingLcd2,
        Finished,

        Upgrading = Begin,
        Upgraded = Completed,
        UpgradeFailed = Unusable
    }
}
