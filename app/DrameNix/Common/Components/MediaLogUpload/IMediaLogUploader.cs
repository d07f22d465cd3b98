/*
 * Declares login, taking an archived logs path, and log-off hooks.
 */
namespace DrameNix.Common.Components.MediaLogUpload
{
    public interface IMediaLogUploader
    {
        void OnLogin(string archivedLogsPath);
        void OnLogOff();
    }
}
