/*
 * Describes one undoable pagination edit as an Undo string and a Redo string. Only ExecuteUndo
 * also receives the pagination service.
 */
namespace DrameNix.Common.Components.Pagination
{
    using DrameNix.Contracts.Pagination;

    public interface IUndoRedo
    {
        string Undo { get; set; }
        string Redo { get; set; }
        void ExecuteUndo(IPaginationService paginationService, IPaginationLayoutEditService paginationLayoutEditService);
        void ExecuteRedo(IPaginationLayoutEditService paginationLayoutEditService);
    }
}
