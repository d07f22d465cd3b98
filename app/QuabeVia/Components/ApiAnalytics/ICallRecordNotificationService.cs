/*
 * Declares adding a recording notification with its file name, MD5 checksum and local storage
 * response, awaited as a bool. It sits alongside login and logoff hooks.
 */
using System.Threading.Tasks;

namespace QuabeVia.Components.ApiAnalytics
{
public interface ICallRecordNotificationService
    {
        Task<bool> AddRecordingNotification(string fileName, string md5Checksum, int localStorageResponseCode, string localStorageResponseText, string localStorageUrl);
        void OnLogin(DrameNix.Common.Components.Gateway.UserInfo userInfo);
        void OnLogOff();
    }
}
