/*
 * Reorders whole pages by drag and drop. StartDrag records the dragged page and marks it selected,
 * DragOver picks and marks one target page with a before or after mode, and Drop rebuilds the page
 * order from those two. Reset clears both marks and the drag mode, and it runs after a drop or a
 * cancel, so each drag starts with no leftover state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using GongSolutions.Wpf.DragDrop;

namespace QuabeVia.Components.Pagination
{
    public class PageDragDropHandler : DragDropHandlerBase, IDragDropHandler<IPage>
    {
        /// <summary>
        /// Only one target is marked at a time; each DragOver clears the previous target's mark
        /// first.
        /// </summary>
        private IPage _dropTarget;
        private IPage _dragSource;

        public PageDragDropHandler(IPaginationService paginationService, IPaginationLayoutEditService paginationLayoutEditService) : base(paginationService, paginationLayoutEditService)
        {
        }

        public override void DragCancelled()
        {
            Reset();
        }

        public override DragDropResult Drop(IPaginationLayoutEditService paginationLayoutEditService)
        {
            // Works on a copy of the page order, so the service's own list changes only through
            // the returned result.
            var pages = LocalPaginationService.Pages.ToList();

            var oldIndex = pages.IndexOf(LocalPaginationService.PageOne);
            // One past the last shown page: with page one at index 1 and two pages shown, this is
            // 3.
            var lastDisplayPageIndex = oldIndex + LocalPaginationService.DisplayedPages.Count;

            // Requires a prior StartDrag and an accepted DragOver, since both fields are used
            // without null checks. The target index is read after removal, so it already accounts
            // for the source's old slot.
            pages.Remove(_dragSource);

            var newIndex = pages.IndexOf(_dropTarget);

            // After means insert after the target, so the index moves past it.
            if (_dropTarget.PageDropMode == PageDropMode.After)
            {
                newIndex++;
            }

            pages.Insert(newIndex, _dragSource);

            var finalIndex = pages.IndexOf(_dragSource);

            // For example, pages A B C D E with B first and two shown, dropping A after E gives B
            // C D E A; A lands at 4, beyond 3, so A itself goes into the result.
            var isNotOutOfBounds = finalIndex >= oldIndex && !(finalIndex > lastDisplayPageIndex);

            var result = new DragDropResult(pages, isNotOutOfBounds ? pages[oldIndex]: _dragSource);

            Reset();

            return result;
        }

        public override void Reset()
        {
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

        public void AppendDragSource(IPage item)
        {
        }

        public void StartDrag(IPage item, IDragInfo dragInfo)
        {
            if (_dropTarget != null)
            {
                _dropTarget.PageDropMode = PageDropMode.None;
                _dropTarget = null;
            }

            DragDropMode = DragDropMode.Page;
            
            dragInfo.Data = new DragDropData(item, LocalPaginationService){DragDropMode = DragDropMode };
            dragInfo.Effects = System.Windows.DragDropEffects.Move;
            _dragSource = item;
            _dragSource.IsSelectedForDrag = true;

            // Page flipping during a drag is allowed only when the service reports that pages can
            // move.
            CanDragToFlipPage = LocalPaginationService.CanMove();
        }

        public void RemoveDragSource(IPage item)
        {
        }

        public void DragOver(IPage item, IDropInfo dropInfo)
        {
            if (_dropTarget != null)
            {
                _dropTarget.PageDropMode = PageDropMode.None;
                _dropTarget = null;
            }

            // Favorite pages never take a page drop.
            if (item.IsFavorite)
            {
                dropInfo.Effects = System.Windows.DragDropEffects.None;
            }
            else if (dropInfo.Data is DragDropData dragDropData && IsModeValid(dropInfo) && item != dragDropData.Page)
            {
                var pages = LocalPaginationService.Pages.ToList();

                var sourceIndex = pages.IndexOf(dragDropData.Page);
                var targetIndex = pages.IndexOf(item);

                _dropTarget = item;
                // The mark points away from the source: dragging index 1 over index 3 marks After,
                // and dragging index 3 over index 1 marks Before, so Drop inserts on the side the
                // page came from.
                _dropTarget.PageDropMode = sourceIndex < targetIndex
                    ? PageDropMode.After
                    : PageDropMode.Before;

                dropInfo.Effects = System.Windows.DragDropEffects.Move;
            }
            else
            {
                dropInfo.Effects = System.Windows.DragDropEffects.None;
            }
        }

        private bool IsModeValid(IDropInfo dropInfo)
        {
            // Only a page drag is accepted here, so item drags fall through to
            // DragDropEffects.None.
            if (!(dropInfo.Data is DragDropData data))
            {
                return false;
            }

            return data.DragDropMode == DragDropMode.Page;
        }
    }
}
