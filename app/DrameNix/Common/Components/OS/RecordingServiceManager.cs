/*
 * Decides where call recordings are written. If a recording root is registered in the registry and
 * its Windows service is usable, recordings go to a per-user folder under that root; otherwise
 * they go under the user's local application data. SetupRecordingFolder checks in order that the
 * service is running, that the user can write a probe file under the root's "other" subfolder,
 * that the user cannot delete it, and that the user folder exists or can be created through
 * GetIoStrategy. Any failed check returns an unsuccessful result with no path. Service presence
 * comes from the service control manager and the root from the registry.
 */
using C9Logging.Contracts;
using System;
using System.IO;
using System.Linq;
using System.ServiceProcess;

namespace DrameNix.Common.Components.OS
{
    public class RecordingServiceManager : IRecordingServiceManager
    {
        private readonly ILogService _logService;
        private readonly ISystemIOPermissionService _ioPermissionService;
        private readonly ISystemIOService _ioService;
        private const string CompanyName = "Dalmemex_Technologies";
        private const string ProductName = "QuabeVia";
        private const string Recording = "recording";

        // SERVICE_KEY_x86 and SERVICE_KEY_x64 store information about the service installed by C9CallRecordingService
        private const string SERVICE_KEY_x86 = @"SOFTWARE\Dalmemex Technologies LLC\C9CallRecordingService";
        private const string SERVICE_KEY_x64 = @"SOFTWARE\WOW6432Node\Dalmemex Technologies LLC\C9CallRecordingService";
        private const string SERVICE_NAME = "C9CallRecordingService";
        private const string RECORDING_ROOT = "RecordingRoot";

        /// <summary>
        /// Cached once in the constructor, whereas IsServiceInstalled and GetIoStrategy query the
        /// service list again on every call.
        /// </summary>
        private readonly bool _isServiceInstalled;
        private readonly string _localRecordingPath;

        public RecordingServiceManager(ILogService logService, ISystemIOPermissionService ioPermissionService, ISystemIOService ioService)
        {
            _logService = logService;
            _ioPermissionService = ioPermissionService;
            _ioService = ioService;
            // Installed state and root path are read once, here. ServiceRecordingRootPath stays
            // null if the service was not installed at construction, until a folder setup finds it running.
            _isServiceInstalled = IsServiceInstalled();
            ServiceRecordingRootPath = GetServiceRecordingRootPath();
            _localRecordingPath =
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    CompanyName, ProductName, Recording);
        }

        public RecordingFolderSetupResult SetupRecordingFolder(string username)
        {
            if (!string.IsNullOrEmpty(GetServiceRecordingRootPathValue()))
            {
                _logService.Info($"Key for Service with name {ServiceName} found in the registry.");

                // The tick count of the current time gives a probe file name that differs between
                // calls, and the same name is used for both the write and the delete check.
                var unique = DateTime.Now.Ticks.ToString();

                // Check if the service is running.
                if (!IsServiceRunning())
                {
                    _logService.Error($"Service with name {ServiceName} has not been installed.");
                    return new RecordingFolderSetupResult(false, false, null);
                }

                // Filled in when the service was absent at construction; a value already set is
                // kept even if the registry now holds a different root.
                if (ServiceRecordingRootPath == null)
                {
                    ServiceRecordingRootPath = GetServiceRecordingRootPathValue();
                }

                // Check if the user has privileges to write to the directory.
                if (!CanWriteToServiceRecordingPath(unique))
                {
                    _logService.Error($"Service with name {ServiceName} is not able to write to path {ServiceRecordingRootPath}.");
                    return new RecordingFolderSetupResult(false, false, null);
                }

                // Check if the user has privileges to delete from the directory.
                if (CanDeleteFileFromRecordingPath(unique))
                {
                    // Reaching here means the probe file could be deleted, and a root where the
                    // user can delete files is treated as a failure.
                    _logService.Error($"Fortify directory allows user to delete files.  Please check privileges on folder path {ServiceRecordingRootPath}.");
                    return new RecordingFolderSetupResult(false, false, null);
                }

                var userRecordingPath = Path.Combine(ServiceRecordingRootPath, username);
                if (!Directory.Exists(userRecordingPath))
                {
                    // The folder is created through the strategy GetIoStrategy returns, and
                    // success also requires the folder to exist afterwards.
                    if (!GetIoStrategy().CreateDirectory(username) || !Directory.Exists(userRecordingPath))
                    {
                        _logService.Error($"Service failed to create userFolder, Disabling Service. path={ServiceRecordingRootPath}. UserName={username}");
                        return new RecordingFolderSetupResult(false, false, null);
                    }
                }

                return new RecordingFolderSetupResult(true, false, Path.Combine(ServiceRecordingRootPath, username));
            }

            return new RecordingFolderSetupResult(true, true, Path.Combine(_localRecordingPath, username));
        }

        private bool CanWriteToServiceRecordingPath(string fileName)
        {
            // Both probes target the root's "other" subfolder, not the root itself, and go through
            // the permission service.
            return _ioPermissionService.TryWrite(_ioService.PathCombine(ServiceRecordingRootPath, "other"), fileName);
        }

        private bool CanDeleteFileFromRecordingPath(string fileName)
        {
            return _ioPermissionService.TryDelete(_ioService.PathCombine(ServiceRecordingRootPath, "other"), fileName);
        }

        public string ServiceName => SERVICE_NAME;

        public bool IsServiceInstalled()
        {
            // Enumerates all installed services on each call and matches the name exactly.
            return ServiceController.GetServices().Any(p => p.ServiceName == ServiceName);
        }

        public bool IsServiceRunning()
        {
            // A missing service gives a null status, which is not Running, so the result is false.
            return ServiceController.GetServices()
                       .FirstOrDefault(p => p.ServiceName == ServiceName)?.Status == ServiceControllerStatus.Running;
        }

        public string ServiceRecordingRootPath { get; private set; }

        private string GetServiceRecordingRootPath()
        {
            // Null when the service was absent at construction, even if the registry holds a root.
            return !_isServiceInstalled ? null : GetServiceRecordingRootPathValue();
        }

        public string GetServiceRecordingRootPathValue()
        {
            // Assume x64 app when looking for service key first
            var serviceRoot = RegistryUtil.GetRegistryValue(SERVICE_KEY_x64, RECORDING_ROOT);

            // If not found, fall back to 32-bit location
            if (string.IsNullOrEmpty(serviceRoot))
            {
                serviceRoot = RegistryUtil.GetRegistryValue(SERVICE_KEY_x86, RECORDING_ROOT);
            }

            return serviceRoot;
        }

        public ILocalServiceIoStrategy GetIoStrategy()
        {
            // Creates a new strategy object per call: the local strategy when the service is not
            // currently installed, otherwise the service strategy.
            return !IsServiceInstalled()
                ? new LocalIoStrategy(_logService, _ioService)
                : (ILocalServiceIoStrategy)new ServiceIoStrategy(_logService, _ioService);
        }
    }
}
