// Stands in for the contract of an item that can be placed on a board key, as CallButtonBase
// implements it.
using System.Collections.Generic;
using DrameNix.Common;
using DrameNix.Contracts;

namespace C9ButtonBoard.Wpf.Settings.CallButtons
{
    /// <summary>
    /// One item may back several board keys.
    /// </summary>
    public interface ICallButton : IAutoCompletable
    {
        ButtonBoardButtonClickMode Mode { get; }
        string Key { get; }
        IList<BoardButton> AttachedToButtons { get; }
        CallButtonType CallButtonType { get; }
        /// <summary>
        /// previousSelectedItem is what the key held before this item took its place.
        /// </summary>
        void OnSelected(BoardButton button, ICallButton previousSelectedItem);
        void OnUnselected(BoardButton button);
    }
}
