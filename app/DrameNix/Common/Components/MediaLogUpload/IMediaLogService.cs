/*
 * Declares only login and logoff hooks, both void with no arguments.
 */
namespace DrameNix.Common.Components.MediaLogUpload
{
    public interface IMediaLogService
    {
        void OnLogin();
        void OnLogoff();
    }
}
