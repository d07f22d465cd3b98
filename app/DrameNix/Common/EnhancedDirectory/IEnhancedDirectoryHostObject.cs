/*
 * Declares the directory host object members. Four take a search parameters JSON string, and two
 * return a JWT and its expiry as a long.
 */
namespace DrameNix.Common.EnhancedDirectory
{
    public interface IEnhancedDirectoryHostObject : IHostObject
    {
        void CloseDirectory();
        void DialToneCall(string searchParamsAsJson);
        void AddUser(string searchParamsAsJson);
        void AddGroup(string searchParamsAsJson);
        void OpenInDefaultBrowser(string searchParamsAsJson);
        void LogWarn(string message);
        string GetJwtToken();
        long GetJwtTokenExpiry();
    }
}
