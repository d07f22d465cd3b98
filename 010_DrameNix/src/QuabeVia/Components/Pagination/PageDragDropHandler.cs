/*
 * Reorders whole pages by dragging. StartDrag records the source page, marks it selected and wraps
 * it in DragDropData with mode Page. DragOver picks one target page and marks whether the drop
 * goes before or after it. Drop builds the reordered page list and chooses which page to show,
 * then Reset clears the markers. Drop uses the _dragSource and _dropTarget fields that StartDrag
 * and DragOver set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using GongSolutions.Wpf.DragDrop;

namespace QuabeVia.Components.Pagination
{
    public class PageDragDropHandler : DragDropHandlerBase, IDragDropHandler<IDragDropPage>
    {
        public PageDragDropHandler(IPaginationService paginationService, IPaginationLayoutEditService paginationLayoutEditService)
            : base(paginationService, paginationLayoutEditService)
        {
        }

        public override void DragCancelled()
        {
            Reset();
        }

        public override DragDropResult Drop(IPaginationLayoutEditService paginationLayoutEditService)
        {
            // indexOne and indexTwo bound the window of pages visible before the move. PageOne at
            // index 2 with 3 displayed pages gives 2 and 5.
            var pages = LocalPaginationService.Pages.ToList();
            var indexOne = pages.IndexOf(LocalPaginationService.PageOne);
            var indexTwo = indexOne + LocalPaginationService.DisplayedPages.Count;

            // The source is removed before the target is looked up, so the target index refers to
            // the shortened list. For [A,B,C,D], dragging A after C gives [B,C,D], C at 1, and A
            // inserted at 2, making [B,C,A,D].
            pages.Remove((IPage)_dragSource);
            var newIndex = pages.IndexOf((IPage)_dropTarget);
            if (_dropTarget.PageDropMode == PageDropMode.After)
                newIndex++;
            pages.Insert(newIndex, (IPage)_dragSource);
            var newIndexOfDrag = pages.IndexOf((IPage)_dragSource);

            // start at the first page of the paginationpanel
            // last page of the paginationpanel is pageOne + displayerd page count
            bool dragSourceIsNotDropable = (newIndexOfDrag < indexOne) || (newIndexOfDrag > indexTwo);

            // If the moved page lands outside the old window, the result carries the moved page;
            // otherwise it carries the page now at indexOne.
            var result = new DragDropResult(pages, dragSourceIsNotDropable  ? (IPage)_dragSource : pages[indexOne]);

            Reset();

            return result;
        }

        public override void Reset()
        {
            // Clears the source highlight and the target drop marker before dropping the
            // references, so no stale indicator stays on a page.
            if (_dragSource != null)
            {
                _dragSource.IsSelectedForDrag = false;
                _dragSource = null;
            }
            if (_dropTarget != null)
            {
                _dropTarget.PageDropMode = PageDropMode.None;
                _dropTarget = null;
            }

            DragDropMode = DragDropMode.None;
            CanDragToFlipPage = false;
        }

        public void AppendDragSource(IDragDropPage item)
        {
        }

        public void StartDrag(IDragDropPage item, IDragInfo dragInfo)
        {
            // A target marker left over from an earlier drag is cleared before the new drag
            // starts.
            if (_dropTarget != null)
            {
                _dropTarget.PageDropMode = PageDropMode.None;
                _dropTarget = null;
            }

            DragDropMode = DragDropMode.Page;
            dragInfo.Data = new DragDropData(item, LocalPaginationService) { DragDropMode = DragDropMode };
            dragInfo.Effects = System.Windows.DragDropEffects.Move;

            _dragSource = item;
            _dragSource.IsSelectedForDrag = true;

            // Read once from the service at drag start and not updated while the drag continues.
            CanDragToFlipPage = LocalPaginationService.CanMove();
        }

        public void RemoveDragSource(IDragDropPage item)
        {
        }

        public void DragOver(IDragDropPage item, IDropInfo dropInfo)
        {
            // Each DragOver clears the previous target first, so at most one page shows a drop
            // marker.
            if (_dropTarget != null)
            {
                _dropTarget.PageDropMode = PageDropMode.None;
                _dropTarget = null;
            }

            // The favorites page never accepts a page drop.
            if (((IPage)item).IsFavorite)
            {
                dropInfo.Effects = System.Windows.DragDropEffects.None;
                return;
            }

            var dragDropData = dropInfo.Data as DragDropData;
            // Accepts only page-mode data, and only while hovering over a page other than the one
            // being dragged.
            if (dragDropData != null && IsModeValid(dropInfo) && (object)item != (object)dragDropData.Page)
            {
                var pages = LocalPaginationService.Pages.ToList();
                var source = pages.IndexOf((IPage)dragDropData.Page);
                var target = pages.IndexOf((IPage)item);

                _dropTarget = item;
                // A forward drag marks After and a backward drag marks Before. Source 1 over
                // target 3 gives After, so Drop inserts past the target.
                _dropTarget.PageDropMode = source < target ? PageDropMode.After : PageDropMode.Before;

                dropInfo.Effects = System.Windows.DragDropEffects.Move;
                return;
            }
            dropInfo.Effects = System.Windows.DragDropEffects.None;
        }

        private bool IsModeValid(IDropInfo dropInfo)
        {
            var dragDropData = dropInfo.Data as DragDropData;
            if (dragDropData == null)
            {
                return false;
            }

            return dragDropData.DragDropMode == DragDropMode.Page;
        }

        private IDragDropPage _dropTarget;
        private IDragDropPage _dragSource;
    }
}
