namespace AutoUpdater.Core.Domain;

/// <summary>
/// The Windows Installer exit codes that the update logs by name.
/// </summary>
public enum MsiInstallResult
{
    Success = 0,
    InvalidParameter = 87,
    UserExit = 1602,
    InstallFailure = 1603,
    InstallSuspend = 1604,
    PackageOpenFailed = 1619,
    PackageInvalid = 1620,
    AnotherInstallInProgress = 1618,
    ProductVersionNewerInstalled = 1638,
    SuccessRebootInitiated = 1641,
    SuccessRebootRequired = 3010
}
