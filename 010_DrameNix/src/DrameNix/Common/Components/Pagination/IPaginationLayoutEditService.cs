using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows.Input;
using GongSolutions.Wpf.DragDrop;

namespace DrameNix.Common.Components.Pagination
{
    using IPage = DrameNix.Contracts.Pagination.IPage;
    using IPaginationItem = DrameNix.Contracts.Pagination.IPaginationItem;
    using IPaginationService = DrameNix.Contracts.Pagination.IPaginationService;
    using DrameNix.Contracts.Pagination;

    /// <summary>
    /// NoSpace means there is no room left for another CDT line appearance.
    /// </summary>
    public enum CdtAppearancePageSelectionMode
    {
        Pages,
        Buttons,
        NoSpace
    }

    /// <summary>
    /// Drives the edit mode of the button page layout: drag and drop, undo, page adding and
    /// removal, and CDT line appearance selection.
    /// </summary>
    public interface IPaginationLayoutEditService : INotifyPropertyChanged
    {
        #region ICommands
        ICommand StartEditCommand { get; }
        ICommand CompleteEditingCommand { get; }
        ICommand UndoCommand { get; }
        ICommand EnterEditModeCommand { get; }
        ICommand ExitEditModeCommand { get; }
        ICommand CancelEditModeCommand { get; }
        #endregion
        #region Properties
        /// <summary>
        /// The current page being edited, otherwise selected for edit
        /// </summary>
        IPage EditingPage { get; set; }
        /// <summary>
        /// The virtualCloudHub Display title
        /// </summary>
        string EditingTitle { get; set; }
        /// <summary>
        /// If the current device is operating in a mode that would require a dragdrop visual
        /// </summary>
        bool IsEditing { get; set; }
        /// <summary>
        /// The reorder instance
        /// </summary>
        IDragDropHandler Handler { get; set; }
        #endregion
        #region Delegate methods
        /// <summary>
        /// Warn the handler what is getting dragged
        /// </summary>
        void AppendDragSource<T>(T item) where T : IDragDropItem;
        /// <summary>
        /// Warns the handler that the item is no longer in focus
        /// </summary>
        void RemoveDragSource<T>(T item) where T : IDragDropItem;
        /// <summary>
        /// Informs the handle that a drag operation has been started
        /// </summary>
        void StartDrag<T>(IDragInfo dragInfo, T item) where T : IDragDropItem;
        /// <summary>
        /// Communicates with the handler what is happening while dragging
        /// </summary>
        void DragOver<T>(IDropInfo dropInfo, T item) where T : IDragDropItem;
        /// <summary>
        /// Must be called before the edit commands or drag delegates are used, because they act on
        /// this pagination service.
        /// </summary>
        void Init(IPaginationService paginationService);
        void Drop();
        #endregion
        #region Implementation
        bool IsEditingMode { get; }
        void DragCancelled();
        /// <summary>
        /// Rebuilds pages from a serialized layout, as the undo snapshots use.
        /// </summary>
        ObservableCollection<IPage> ToPages(string json);
        ObservableCollection<IConnectionPage> CdtLineAppearancePages { get; set; }
        IConnectionPage SelectedCdtAppearancePage { get; set; }
        ObservableCollection<IUndoRedo> UndoRedos { get; set; }
        ICommand AddPageCommand { get; }
        ICommand DeletePageCommand { get; }
        ICommand DeleteSelectedCommand { get; }
        void SetCurrentItem(IPaginationItem paginationItem);
        /// <summary>
        /// Count of buttons selected for deletion. UpdateDeleteSelection recomputes it.
        /// </summary>
        int SelectedButtons { get; set; }
        bool AddNewButtonEnabled { get; }
        bool IsCdtLineAppearanceMode { get; }
        ICommand CdtLineAppearanceRemoveCommand { get; }
        void UpdateDeleteSelection();
        void CreateNewButton();
        /// <summary>
        /// Favorites must keep a minimum number of floats, so removing currentItem may be refused.
        /// </summary>
        bool CheckFavoritePageForMinimumFloats(IPaginationItem currentItem);
        string CurrentExtensionNumber { get; }
        IPaginationItemAdapter SelectedAutoCompletableItem { get; set; }
        CdtAppearancePageSelectionMode CdtAppearancePageSelectionMode { get; set; }
        #endregion
    }
}
