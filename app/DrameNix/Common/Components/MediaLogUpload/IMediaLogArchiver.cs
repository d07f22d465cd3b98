/*
 * Declares login and log-off hooks; OnLogin's path argument is optional.
 */
namespace DrameNix.Common.Components.MediaLogUpload
{
    public interface IMediaLogArchiver
    {
        void OnLogin(string pathToMoveLogs = "");
        void OnLogOff();
    }
}
