/*
 * Holds undo and redo states as strings and applies them. Undo needs both the pagination service
 * and the edit service, while redo needs only the edit service.
 */
using DrameNix.Contracts.Pagination;

namespace DrameNix.Common.Components.Pagination
{
    public interface IUndoRedo
    {
        string Undo { get; set; }
        string Redo { get; set; }

        void ExecuteUndo(IPaginationService paginationService, IPaginationLayoutEditService paginationLayoutEditService);

        void ExecuteRedo(IPaginationLayoutEditService paginationLayoutEditService);
    }

}
