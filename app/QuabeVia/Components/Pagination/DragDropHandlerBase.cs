/*
 * Base for pagination drag-and-drop handlers. It holds the pagination and layout-edit services for
 * subclasses and exposes DragDropMode and CanDragToFlipPage as change-notifying properties, while
 * subclasses decide how a drop, a cancelled drag and a reset behave.
 */
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using Prism.Mvvm;

namespace QuabeVia.Components.Pagination
{
    public abstract class DragDropHandlerBase : BindableBase, IDragDropHandler
    {
        #region Fields

        private bool _canDragToFlipPage;
        private DragDropMode _dragDropMode;

        #endregion Fields

        protected DragDropHandlerBase(IPaginationService paginationService, IPaginationLayoutEditService paginationLayoutEditService)
        {
            LocalPaginationService = paginationService;
            PaginationLayoutEditService = paginationLayoutEditService;
        }

        protected IPaginationService LocalPaginationService { get; }

        protected IPaginationLayoutEditService PaginationLayoutEditService { get; }

        /// <summary>
        /// Setting either property to its current value raises no notification, because SetProperty
        /// compares the values first.
        /// </summary>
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
    }
}
