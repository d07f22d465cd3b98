/*
 * Reports whether the service is installed and running, and exposes its name and its recording
 * root path.
 */
namespace DrameNix.Common.Components.OS
{
    public interface IServiceManager
    {
        bool IsServiceInstalled();

        bool IsServiceRunning();

        string ServiceRecordingRootPath { get; }

        string ServiceName { get; }

        string GetServiceRecordingRootPathValue();
    }
}
