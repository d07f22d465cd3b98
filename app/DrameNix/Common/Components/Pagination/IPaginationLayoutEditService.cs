/*
 * Declares the layout edit mode: commands to enter, complete, cancel and undo edits and to add or
 * delete pages, the page and title being edited, and the CDT line appearance selection. Init ties
 * it to an IPaginationService, and the drag-and-drop calls are forwarded to a swappable
 * IDragDropHandler.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using GongSolutions.Wpf.DragDrop;
using DrameNix.Contracts.Pagination;

namespace DrameNix.Common.Components.Pagination
{
    public interface IPaginationLayoutEditService: INotifyPropertyChanged
    {
        ICommand StartEditCommand { get; }

        ICommand CompleteEditingCommand { get; }

        ICommand UndoCommand { get; }

        ICommand EnterEditModeCommand { get; }

        ICommand ExitEditModeCommand { get; }
        ICommand CancelEditModeCommand { get; }

        IPage EditingPage { get; set; }

        string EditingTitle { get; set; }

        bool IsEditing { get; set; }

        /// <summary>
        /// The handler is settable, so the drag mode can be changed by swapping in another
        /// implementation.
        /// </summary>
        IDragDropHandler Handler { get; set; }

        /// <summary>
        /// These generic calls accept an item of any T, while the handler's per-item methods are
        /// typed; the way they meet is left to the implementation.
        /// </summary>
        void AppendDragSource<T>(T item);
        void RemoveDragSource<T>(T item);
        void StartDrag<T>(IDragInfo dragInfo, T item);
        void DragOver<T>(IDropInfo dropInfo, T item);
        void Init(IPaginationService paginationService);
        void Drop();
        bool IsEditingMode { get; }
        void DragCancelled();
        /// <summary>
        /// This builds a fresh ObservableCollection of pages from a JSON string.
        /// </summary>
        ObservableCollection<IPage> ToPages(string json);
        ObservableCollection<IConnectionPage> CdtLineAppearancePages { get; set; }
        IConnectionPage SelectedCdtAppearancePage { get; set; }
        /// <summary>
        /// Undo history is held as IUndoRedo entries, and each entry stores its states as strings.
        /// </summary>
        ObservableCollection<IUndoRedo> UndoRedos { get; set; }
        ICommand AddPageCommand { get; }
        ICommand DeletePageCommand { get; } 
        void SetCurrentItem(IPaginationItem paginationItem);
        int SelectedButtons { get; set; }

        bool AddNewButtonEnabled { get; }
        ICommand DeleteSelectedCommand { get; }
        bool IsCdtLineAppearanceMode { get; }

        ICommand CdtLineAppearanceRemoveCommand { get; }
        void UpdateDeleteSelection();

        void CreateNewButton();

        /// <summary>
        /// The check takes the current item and returns a bool about floats on the favorite page.
        /// </summary>
        bool CheckFavoritePageForMinimumFloats(IPaginationItem currentItem);

        string CurrentExtensionNumber { get; }

        IPaginationItemAdapter SelectedAutoCompletableItem { get; set; }

        CdtAppearancePageSelectionMode CdtAppearancePageSelectionMode { get; set; }
    }


}
