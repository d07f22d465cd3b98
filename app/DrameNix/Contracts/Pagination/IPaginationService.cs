/*
 * Declares the pagination service: pages, items and the float manager, navigation commands,
 * loading and saving the layout, pending buttons, box-on wrappers and CDT extension appearances.
 * The other pagination parts take it as a dependency; it is passed to the edit service's Init, the
 * float manager's Init and IUndoRedo.ExecuteUndo.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using C9CallTypes.CloudDialTone.Contracts;
using DrariRia.Dto;
using DrameNix.Common;
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.Models;
using Prism.Commands;

namespace DrameNix.Contracts.Pagination
{
    public interface IPaginationService: INotifyPropertyChanged, ISearch
    {
        IPaginationFloatManager FloatManager { get; }
        ObservableCollection<IPaginationItem> Items { get; set; }
        IEnumerable<IPage> Pages { get; }
        /// <summary>
        /// The favorite page, then the normal pages.
        /// </summary>
        IEnumerable<IPage> AllPages { get; }
        /// <summary>
        /// Set NumberOfPagesDisplayed alongside DisplayedPages, since both describe what is on
        /// screen.
        /// </summary>
        int NumberOfPagesDisplayed { get; set; }        
        bool CanMove();
        IList<IPaginationItem> AllItems { get; }
        Task InitialiseAsync();
        /// <summary>
        /// SaveAsync takes the pages as a list and completes with a bool.
        /// </summary>
        Task<bool> SaveAsync(IList<IPage> pages);
        ObservableCollection<IPage> DisplayedPages { get; set; }
        IApplicationSizeService ApplicationSizeService { get; }
        DelegateCommand PageNextCommand { get; }
        DelegateCommand PagePreviousCommand { get; }
        void OnLogOff();
        IPage PageOne { get; }
        IPage PageTwo { get; }
        IPage FavoritePage { get; }
        IPage SelectedPage { get; set; }
        IPaginationItem LocateItem { get; set; }
        /// <summary>
        /// A single bool chooses the direction of navigation.
        /// </summary>
        void PageNavigation(bool upDown);
        /// <summary>
        /// Remove calls are keyed by c9 reference strings and return Tasks that callers can await.
        /// </summary>
        Task RemoveButton(string c9RefNum);
        Task RemovePendingButton(string c9Ref);

        void RemoveBoxOnWrapper(IDialPadItem boxOnItem, BoxOnInfo boxOnInfo);
        
        IPage GetPage(string connectionC9RefNum);
        
        bool CanAddButton();

        void AddBoxOnWrapper(IDialPadItem boxOnItem, BoxOnInfo boxOnInfo);

        Task RemoveSpeedDial(string c9Ref);

        /// <summary>
        /// Load completes with a StatusResponse of UserPages, while InitData takes UserPages
        /// directly.
        /// </summary>
        Task<StatusResponse<UserPages>> LoadPageLayoutAsync(CancellationTokenSource cancellationTokenSource);
        /// <summary>
        /// The disableModeChange flags let callers move between pages without leaving the current
        /// mode.
        /// </summary>
        void SetPageFromCloudHub(IPage targetPage, bool disableModeChange = false);
        void GoPreviousPageFromCloudHub(bool disableModeChange);
        void GoNextPageFromCloudHub(bool disableModeChange);

        IEnumerable<IDialPadItem> GetVisibleItems();

        IEnumerable<IConnectionPage> GetSelectablePages();
        IEnumerable<IConnectionPage> GetCurrentSelectablePages();
        IEnumerable<IDialPadItem> GetPendingButtons();

        /// <summary>
        /// This replaces the page list together with page one and the favorite page in a single
        /// call.
        /// </summary>
        void UpdatePages(IList<IPage> pages, IPage pageOne, IPage favPage);
        void UpdatePageOne(IPage pageOne, bool disableCloudHubModeCancel = false);
        /// <summary>
        /// If doUpdateNewOnly is omitted it is false. It is passed with the map of connection
        /// states.
        /// </summary>
        Task UpdatePendingButtons(IDictionary<string, ConnectionState> connectionStates,
            bool doUpdateNewOnly = false);

        void AddPendingButtonToPage(IInvitationConnection connectionViewModel, IPage page);

        /// <summary>
        /// The count is per MineTra CallType.
        /// </summary>
        int PendingButtonCount(MineTra.Contracts.CallType callType);

        void InitData(UserPages userPage);

        Task AddItem(IDialPadItem dialPadItem, IPage selectedPagePage);

        /// <summary>
        /// Whether all the extension's appearances fit on the target page and the pages still allowed.
        /// </summary>
        bool CanFitAppearancesInLayout(IAppearanceExtension<IAppearance> extension, IPage targetPage);

        /// <summary>
        /// Call CanFitAppearancesInLayout with the same extension and target page first, to learn
        /// whether the appearances fit.
        /// </summary>
        void AddExtensionToLayout(IAppearanceExtension<IAppearance> extension, IPage targetPage);
    }
}
