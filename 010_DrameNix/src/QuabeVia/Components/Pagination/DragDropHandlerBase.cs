/*
 * Abstract base for the pagination drag-and-drop handlers. It holds the two services given by the
 * derived handler and exposes DragDropMode and CanDragToFlipPage as bindable properties, which
 * raise change notifications through Prism's SetProperty only when the value differs. Derived
 * classes supply cancel, drop and reset. In PageDragDropHandler, both Drop and DragCancelled end
 * in Reset, which sets these two properties back to None and false.
 */
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using GongSolutions.Wpf.DragDrop;
using Prism.Mvvm;

namespace QuabeVia.Components.Pagination
{
    public abstract class DragDropHandlerBase : BindableBase, IDragDropHandler
    {
        protected DragDropHandlerBase(IPaginationService paginationService, IPaginationLayoutEditService paginationLayoutEditService)
        {
            LocalPaginationService = paginationService;
            PaginationLayoutEditService = paginationLayoutEditService;
        }

        protected IPaginationService LocalPaginationService { get; }

        protected IPaginationLayoutEditService PaginationLayoutEditService { get; }

        public DragDropMode DragDropMode
        {
            get { return _dragDropMode; }
            set { SetProperty(ref _dragDropMode, value); }
        }

        public bool CanDragToFlipPage
        {
            get { return _canDragToFlipPage; }
            set { SetProperty(ref _canDragToFlipPage, value); }
        }

        public abstract void DragCancelled();
        public abstract DragDropResult Drop(IPaginationLayoutEditService paginationLayoutEditService);
        public abstract void Reset();

        private bool _canDragToFlipPage;
        private DragDropMode _dragDropMode;
    }
}
