/*
 * Holds payloads for pagination drag and drop. DragDropData carries either a copied list of items
 * or a single page, together with the pagination service. UndoRedo is an entry that removes itself
 * from the layout edit service's list. DragDropResult pairs a page list with one chosen page.
 */
using DrameNix.Contracts.Pagination;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DrameNix.Common.Components.Pagination
{
    public class DragDropData
    {
        /// <summary>
        /// In item mode the list is copied into a new observable collection, so later changes to
        /// the caller's list are not seen here, and Page stays null.
        /// </summary>
        public DragDropData(IList<IDragDropPaginationItem> items, IPaginationService paginationService)
        {
            PaginationService = paginationService;
            DragDropMode = DragDropMode.Item;
            Items = new ObservableCollection<IDragDropPaginationItem>(items);
        }
        /// <summary>
        /// In page mode Items stays null, so readers must check DragDropMode before using either
        /// property.
        /// </summary>
        public DragDropData(IDragDropPage page, IPaginationService paginationService)
        {
            PaginationService = paginationService;
            Page = page;
            DragDropMode = DragDropMode.Page;
        }

        public IPaginationService PaginationService { get; }
        public ObservableCollection<IDragDropPaginationItem> Items { get; }
        public IDragDropPage Page { get; }
        public DragDropMode DragDropMode { get; set; }

    }

    public class UndoRedo : IUndoRedo
    {
        public UndoRedo(string undo, string redo)
        {
            Undo = undo;
            Redo = redo;
        }
        public string Undo { get; set; }
        public string Redo { get; set; }

        public void ExecuteUndo(IPaginationService paginationService, IPaginationLayoutEditService paginationLayoutEditService)
        {
            // Undo only removes this entry from UndoRedos and does not use the pagination service
            // or the Undo text.
            paginationLayoutEditService.UndoRedos.Remove(this);
        }
        public void ExecuteRedo(IPaginationLayoutEditService paginationLayoutEditService)
        {
            throw new NotImplementedException();
        }
    }

    public class DragDropResult
    {
        public DragDropResult(IList<IPage> pages, IPage pageOne)
        {
            Pages = pages;
            PageOne = pageOne;
        }
        public IList<IPage> Pages { get; }
        public IPage PageOne { get; }
    }
}
