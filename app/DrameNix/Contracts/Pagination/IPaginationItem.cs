/*
 * Declares one slot in the layout. It can be blank or hold an IDialPadItem, and takes part in drag
 * and drop with the drop methods it allows and the one selected.
 */
using System.ComponentModel;
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.DialPadState;
using GongSolutions.Wpf.DragDrop;

namespace DrameNix.Contracts.Pagination
{
    public interface IPaginationItem : INotifyPropertyChanged, ISearchResult, IDragSource, IDropTarget
    {
        bool IsBlank { get; }
        string Id { get; }
        IDialPadItem Item { get; set; }
        bool IsSelectedForDrag { get; set; }
        /// <summary>
        /// DropMethods lists what the item allows, and SelectedDropMethod records the one chosen
        /// for the current drop.
        /// </summary>
        DropMethods DropMethods { get; set; }
        SelectedDropMethod SelectedDropMethod { get; set; }
        bool IsFloat { get; }
        bool ShowCdtAppearanceSelection { get; set; }
    }
}
