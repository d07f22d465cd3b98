/*
 * Bindable page made of slots that also serves as a GongSolutions drag source and drop target.
 * Items acts as a fixed-length slot list: delete, add, replace and swap overwrite entries in place
 * and never shrink or grow it. AddItem fills the first blank slot. DisplayName is recomputed
 * whenever Name or Number is set, and drag events are passed to the shared
 * IPaginationLayoutEditService, which coordinates the move.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using GongSolutions.Wpf.DragDrop;
using Prism.Mvvm;

namespace QuabeVia.Components.Pagination
{
    [DataContract]
    public class Page : BindableBase, IDragDropPage, IPage, IDragDropItem, IDragSource, IDropTarget
    {
        /// <summary>
        /// Shared layout edit service, also passed to every blank item this page creates.
        /// </summary>
        protected readonly IPaginationLayoutEditService PaginationLayoutEditService;

        private int _number;
        private string _displayName;
        private string _name;
        private PageDropMode _pageDropMode;
        private bool _isSelectedForDrag;
        private ObservableCollection<IPaginationItem> _items;
        private bool _isFirst;
        private bool _isLast;

        public Page(IPaginationLayoutEditService paginationLayoutEditService)
        {
            PaginationLayoutEditService = paginationLayoutEditService;
            Items = new ObservableCollection<IPaginationItem>();
        }

        [DataMember]
        public virtual string Name
        {
            get { return _name; }
            set
            {
                SetProperty(ref _name, value);
                SetDisplayName(Name, Number);
            }
        }

        /// <summary>
        /// Ignores its parameters and reads Name and _number directly. Number 3 with name "Sales"
        /// gives "3 Sales", and number 3 with an empty or whitespace name gives "Page 3".
        /// </summary>
        private void SetDisplayName(string name, int number)
        {
            DisplayName = string.IsNullOrWhiteSpace(Name)
                          ? string.Format("Page {0}", _number)
                          : string.Format("{0} {1}", _number, Name);
        }

        public virtual string DisplayName
        {
            get { return _displayName; }
            private set { SetProperty(ref _displayName, value); }
        }

        public bool IsSelectedForDrag
        {
            get { return _isSelectedForDrag; }
            set { SetProperty(ref _isSelectedForDrag, value); }
        }

        public PageDropMode PageDropMode
        {
            get { return _pageDropMode; }
            set { SetProperty(ref _pageDropMode, value); }
        }

        public virtual int Number
        {
            get { return _number; }
            set
            {
                // Assigned without SetProperty, so Number itself raises no change notification;
                // only DisplayName does.
                _number = value;
                SetDisplayName(Name, Number);
            }
        }

        [DataMember]
        public ObservableCollection<IPaginationItem> Items
        {
            get { return _items; }
            set { SetProperty(ref _items, value); }
        }

        public bool IsFirst
        {
            get { return _isFirst; }
            set { SetProperty(ref _isFirst, value); }
        }

        public bool IsLast
        {
            get { return _isLast; }
            set { SetProperty(ref _isLast, value); }
        }

        /// <summary>
        /// Number of blank slots. FavoritePage overrides this with its own rule.
        /// </summary>
        public virtual int AvailableSpace
        {
            get { return Items.Count(p => p.IsBlank); }
        }

        public bool HasSpace
        {
            get
            {
                return Items.Any(x => x.IsBlank);
            }
        }

        public bool IsBlank => Items.All(x => x.IsBlank);

        public virtual void DeleteItem(IPaginationItem targetItem)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i] == targetItem)
                {
                    Items[i] = new BlankPaginationItem(PaginationLayoutEditService);
                }
            }
        }

        public void AddItem(IPaginationItem itemToAdd)
        {
            // First throws InvalidOperationException when no slot is blank; HasSpace reports
            // whether one exists.
            var blank = Items.First(x => x.IsBlank);
            var index = Items.IndexOf(blank);
            Items[index] = itemToAdd;
        }

        public void Replace(IPaginationItem toReplace, IPaginationItem newItem)
        {
            // RemoveAt followed by Insert at the same index keeps the list length and the
            // position. If toReplace is absent, nothing changes.
            var indexOf = Items.IndexOf(toReplace);
            if (indexOf != -1)
            {
                Items.RemoveAt(indexOf);
                Items.Insert(indexOf, newItem);
            }
        }

        public void InsertNewItem(int index, IPaginationItem paginationItem)
        {
            // Overwrites the slot at index rather than inserting. An index outside the list throws
            // ArgumentOutOfRangeException.
            Items[index] = paginationItem;
        }

        public void Swap(IPaginationItem itemOne, IPaginationItem itemTwo)
        {
            var indexOne = Items.IndexOf(itemOne);
            var indexTwo = Items.IndexOf(itemTwo);

            // Each RemoveAt/Insert pair restores the list length, so indexTwo still points at
            // itemTwo's old slot when the second pair runs. For example, swapping A and C in
            // [A,B,C] goes [C,B,C] then [C,B,A].
            if (indexOne != -1 && indexTwo != -1)
            {
                Items.RemoveAt(indexOne);
                Items.Insert(indexOne, itemTwo);
                Items.RemoveAt(indexTwo);
                Items.Insert(indexTwo, itemOne);
            }
        }

        public virtual bool IsFavorite => false;

        /// <summary>
        /// The Name initializer runs SetDisplayName while Number is still 0, so DisplayName reads
        /// "Page 0" until a Number is assigned. All slots start as BlankPaginationItem.
        /// </summary>
        public static IPage CreateBlankPage(int spacesPerPage, IPaginationLayoutEditService paginationLayoutEditService)
        {
            return new Page(paginationLayoutEditService)
            {
                Name = null,
                Items = new ObservableCollection<IPaginationItem>(Enumerable.Range(0, spacesPerPage).Select(x => new BlankPaginationItem(paginationLayoutEditService)))
            };
        }

        /// <summary>
        /// Drag start, drag-over and drop are delegated to the layout edit service with this page
        /// as the item. CanStartDrag always allows a drag, and Dropped does nothing.
        /// </summary>
        public void StartDrag(IDragInfo dragInfo)
        {
            PaginationLayoutEditService.StartDrag(dragInfo, this);
        }

        public bool CanStartDrag(IDragInfo dragInfo)
        {
            return true;
        }

        public void Dropped(IDropInfo dropInfo)
        {
        }

        public void DragCancelled()
        {
            // Cancellation goes to whichever handler the service currently exposes, not to this
            // page.
            PaginationLayoutEditService.Handler.DragCancelled();
        }

        public bool TryCatchOccurredException(Exception exception)
        {
            // Returning true tells the drag-drop library the exception is handled.
            return true;
        }

        public void DragOver(IDropInfo dropInfo)
        {
            PaginationLayoutEditService.DragOver(dropInfo, this);
        }

        public void Drop(IDropInfo dropInfo)
        {
            PaginationLayoutEditService.Drop();
        }
    }
}
