/*
 * Declares access to an ILocalServiceIoStrategy and per-user recording folder setup.
 */
namespace DrameNix.Common.Components.OS
{
    public interface IRecordingServiceManager
    {
        ILocalServiceIoStrategy GetIoStrategy();

        RecordingFolderSetupResult SetupRecordingFolder(string username);
    }
}
