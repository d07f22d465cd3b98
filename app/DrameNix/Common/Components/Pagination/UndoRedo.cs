/*
 * Pairs an undo string with a redo string as one entry kept in the layout edit service's UndoRedos
 * list.
 */
using DrameNix.Contracts.Pagination;

namespace DrameNix.Common.Components.Pagination
{
    public class UndoRedo : IUndoRedo
    {
        /// <summary>
        /// Both texts are stored as given, with no null or empty check, and both stay settable
        /// afterwards.
        /// </summary>
        public UndoRedo(string undo, string redo)
        {
            Undo = undo;
            Redo = redo;
        }

        public string Undo { get; set; }

        public string Redo { get; set; }

        /// <summary>
        /// Undo here only removes this entry from the undo list.
        /// </summary>
        public void ExecuteUndo(IPaginationService paginationService, IPaginationLayoutEditService paginationLayoutEditService)
        {
            paginationLayoutEditService.UndoRedos.Remove(this);
        }

        public void ExecuteRedo(IPaginationLayoutEditService paginationLayoutEditService)
        {
            throw new System.NotImplementedException();
        }
    }
}
