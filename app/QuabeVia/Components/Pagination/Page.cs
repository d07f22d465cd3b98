/*
 * A serializable, bindable layout page that holds a fixed row of pagination item slots and acts as
 * both drag source and drop target for whole pages. Slots are never added or removed by the item
 * methods: deleting fills a slot with a new blank item, and adding fills the first blank slot. Its
 * display name is rebuilt from the current name and number whenever either one is set. All drag
 * events are handed to the shared layout edit service, which keeps the drag state across pages.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using C9CloudHub.Contracts.Elements.Pages;
using Prism.Mvvm;
using GongSolutions.Wpf.DragDrop;
using C9CloudHub.Elements.Page;

namespace QuabeVia.Components.Pagination
{
    [DataContract]
    public class Page : BindableBase, IPage, IDragSource, IDropTarget
    {
        /// <summary>
        /// Shared with every blank item this page creates and with the drag-and-drop callbacks.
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
            get => _name;
            set
            {
                SetProperty(ref _name, value);
                // Rebuilding here keeps DisplayName in step, since only DisplayName raises a
                // change notification for it.
                SetDisplayName(Name, Number);
            }
        }

        private void SetDisplayName(string name, int number)
        {
            // The arguments go unused, and the current fields are read instead: Name "Sales" with
            // number 3 gives "3 Sales", and a blank name with number 2 gives "Page 2".
            DisplayName = string.IsNullOrWhiteSpace(Name)
                ? $"Page {_number}"
                : $"{_number} {Name}";
        }

        public virtual string DisplayName
        {
            get => _displayName;
            private set => SetProperty(ref _displayName, value);
        }

        public bool IsSelectedForDrag
        {
            get => _isSelectedForDrag;
            set => SetProperty(ref _isSelectedForDrag, value);
        }

        public PageDropMode PageDropMode
        {
            get => _pageDropMode;
            set => SetProperty(ref _pageDropMode, value);
        }
        public virtual int Number
        {
            get => _number;
            set
            {
                // Assigned directly, so no change notification is raised for Number itself, only
                // for the DisplayName rebuilt below.
                _number = value;
                SetDisplayName(Name, Number);
            }
        }

        [DataMember]
        public ObservableCollection<IPaginationItem> Items
        {
            get => _items;
            set => SetProperty(ref _items, value);
        }

        public bool IsFirst
        {
            get => _isFirst;
            set => SetProperty(ref _isFirst, value);
        }
        public bool IsLast
        {
            get => _isLast;
            set => SetProperty(ref _isLast, value);
        }

        /// <summary>
        /// A page has space when any slot is blank; AvailableSpace counts those slots, and IsBlank
        /// is also true for a page with no items.
        /// </summary>
        public bool HasSpace => Items.Any(x => x.IsBlank);

        public virtual int AvailableSpace => Items.Count(p => p.IsBlank);

        public bool IsBlank => Items.All(x => x.IsBlank);

        /// <summary>
        /// Each slot holding this item gets its own new blank item, so the page keeps the same
        /// number of slots.
        /// </summary>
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
            // First throws when no slot is blank, so callers must check HasSpace first.
            var blankItem = Items.First(x => x.IsBlank);
            var index = Items.IndexOf(blankItem);
            Items[index] = itemToAdd;
        }

        public void Replace(IPaginationItem toReplace, IPaginationItem newItem)
        {
            // An item not on the page leaves the page unchanged.
            var index = Items.IndexOf(toReplace);
            if (index != -1)
            {
                Items.RemoveAt(index);
                Items.Insert(index, newItem);
            }
        }
        public void InsertNewItem(int index, IPaginationItem paginationItem)
        {
            // Overwrites the slot at this index without shifting the other items, so the index
            // must already exist.
            Items[index] = paginationItem;
        }

        public virtual IPageCloudHubCache GenerateStaticCloudHubCache()
        {
            return new PageCloudHubCache(this);
        }

        public void Swap(IPaginationItem itemOne, IPaginationItem itemTwo)
        {
            // Both indexes are taken before any change, and each remove-then-insert keeps the
            // count, so indexTwo still points at the right slot after the first pair. Swapping an
            // item with itself leaves the page unchanged.
            var indexOne = Items.IndexOf(itemOne);
            var indexTwo = Items.IndexOf(itemTwo);
            if (indexOne != -1 && indexTwo != -1)
            {
                Items.RemoveAt(indexOne);
                Items.Insert(indexOne, itemTwo);
                Items.RemoveAt(indexTwo);
                Items.Insert(indexTwo, itemOne);
            }
        }

        public virtual bool IsFavorite => false;

        public static IPage CreateBlankPage(int spacesPerPage, IPaginationLayoutEditService paginationLayoutEditService)
        {
            // Name is set to null on purpose so the display name is built as "Page 0" until a
            // number is assigned.
            return new Page(paginationLayoutEditService)
            {
                Name = null,
                Items = new ObservableCollection<IPaginationItem>(Enumerable.Range(0, spacesPerPage).Select(x => new BlankPaginationItem(paginationLayoutEditService)))
            };
        }

        public void StartDrag(IDragInfo dragInfo)
        {
            // Passes this page so the service can hand it to its page handler as the drag source.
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
            PaginationLayoutEditService.Handler.DragCancelled();
        }

        public bool TryCatchOccurredException(Exception exception)
        {
            return true;
        }

        public void DragOver(IDropInfo dropInfo)
        {
            PaginationLayoutEditService.DragOver(dropInfo, this);
        }

        public void Drop(IDropInfo dropInfo)
        {
            // The drop target and mode were already recorded during DragOver, so the service needs
            // no drop details here.
            PaginationLayoutEditService.Drop();
        }
    }
}
