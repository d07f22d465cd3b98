/*
 * Base for the bindable slots shown in pagination layouts. Each slot wraps one dial pad item and
 * answers search queries through ISearchResult by delegating to that item. Drag and drop handling
 * is forwarded to the layout edit service supplied at construction. Subclasses decide IsBlank and
 * may override IsFloat and Item.
 */
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.DialPadState;
using Prism.Mvvm;
using System;
using System.Runtime.Serialization;
using GongSolutions.Wpf.DragDrop;

#nullable enable
namespace QuabeVia.Components.Pagination
{
    [DataContract]
    public abstract class PaginationItemBase : BindableBase, IPaginationItem, ISearchResult, IDragSource, IDropTarget
    {
        private readonly IPaginationLayoutEditService _paginationLayoutEditService;
        private bool _isSelectedForDrag;
        private IDialPadItem _item;
        private DropMethods _dropMethods;
        private SelectedDropMethod _selectedDropMethod;
        private bool _showCdtAppearanceSelection;

        protected PaginationItemBase(IDialPadItem item, IPaginationLayoutEditService paginationLayoutEditService)
        {
            _item = item;
            _paginationLayoutEditService = paginationLayoutEditService;
        }

        public bool ShowCdtAppearanceSelection { get => _showCdtAppearanceSelection; set => SetProperty(ref _showCdtAppearanceSelection, value); }
        public bool IsSelectedForDrag
        {
            get => _isSelectedForDrag;
            set
            {
                // SetProperty returns true only when the value changed, so the delete selection is
                // recomputed only on real changes.
                if (SetProperty(ref _isSelectedForDrag, value))
                {
                    _paginationLayoutEditService.UpdateDeleteSelection();
                }
            }
        }
        public DropMethods DropMethods { get => _dropMethods; set => SetProperty(ref _dropMethods, value); }
        public SelectedDropMethod SelectedDropMethod { get => _selectedDropMethod; set => SetProperty(ref _selectedDropMethod, value); }

        public virtual bool IsFloat => false;

        [DataMember]
        public string Id => ((IIdSpecific)Item)?.C9RefNum ?? string.Empty;

        public abstract bool IsBlank { get; }

        public virtual IDialPadItem Item
        {
            get => _item;
            set => SetProperty(ref _item, value);
        }

        /// <summary>
        /// SortPriority and IsSelectable cast Item to ISearchResult and throw if it does not
        /// implement that interface.
        /// </summary>
        public int SortPriority => ((ISearchResult)Item).SortPriority;

        public string ResultHeader => Item.ButtonLabel;

        public bool IsSelectable => ((ISearchResult)Item).IsSelectable;

        /// <summary>
        /// The slot passes itself as the dragged object, typed as IPaginationItem.
        /// </summary>
        public void StartDrag(IDragInfo dragInfo)
        {
            _paginationLayoutEditService.StartDrag<IPaginationItem>(dragInfo, this);
        }

        /// <summary>
        /// Every slot may be dragged; Dropped is left empty, so the source does nothing once the
        /// drop completes.
        /// </summary>
        public bool CanStartDrag(IDragInfo dragInfo)
        {
            return true;
        }

        public void Dropped(IDropInfo dropInfo)
        {
        }

        public void DragCancelled()
        {
            _paginationLayoutEditService.DragCancelled();
        }

        public bool TryCatchOccurredException(Exception exception)
        {
            return true;
        }

        public void DragOver(IDropInfo dropInfo)
        {
            _paginationLayoutEditService.DragOver<IPaginationItem>(dropInfo, this);
        }

        public void Drop(IDropInfo dropInfo)
        {
            _paginationLayoutEditService.Drop();
        }
    }
}
