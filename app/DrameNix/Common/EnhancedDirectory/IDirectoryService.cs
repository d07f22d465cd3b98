/*
 * Declares the enhanced directory entry points: initialize with user info, view an id, open a
 * search, close, place a dial tone call, add users or groups, and log off. The navigation request
 * type names three ways to open it: by default, by id or by search.
 */
using System.Threading.Tasks;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.ProductType;

namespace DrameNix.Common.EnhancedDirectory
{
    public enum EnhancedDirectoryNavigationRequestType
    {
        OpenDefault,
        OpenById,
        Search
    }

    public interface IDirectoryService
    {
        bool IsAvailable { get; }
        string LoginUrl { get; }
        void ViewInDirectory(string stlxId);
        Task OpenInEnhancedDirectorySearch(string searchQuery);
        void CloseDirectory();
        void DialToneCall(string numberToDial);
        Task AddUser(EnhancedDirectoryAddParameters parameters);
        Task AddGroup(EnhancedDirectoryAddParameters parameters);
        Task Initialize(IUserInfo userInfo);
        void OnLogOff();

        EnhancedDirectoryNavigationRequest NavigationRequest { get; set; }
        ITraderProductTypeService ProductTypeService { get; }
    }
}
