/*
 * Declares call button kinds and a call-button contract that tracks the BoardButton items it is
 * attached to and is told when it is selected or unselected on a button.
 */
using System.Collections.Generic;
using System.ComponentModel;
using DrameNix.Common.Controls.AutoComplete;

namespace QuabeVia.Components.Settings.ButtonBoard.CallButtons
{
    /// <summary>
    /// Values run from None = 0 to Separator = 11, so default is None, and inserting a member
    /// mid-list renumbers every later one.
    /// </summary>
    public enum CallButtonTypes
    {
        None,
        ShoutDown,
        RingDown,
        Intercom,
        Group,
        Hoot,
        Category,
        Extension,
        SpeedDial,
        GoToPage,
        Function,
        Separator
    }

    public interface ICallButton : IAutoCompletable
    {
        ButtonBoardButtonClickMode Mode { get; }

        string Key { get; }

        IList<BoardButton> AttachedToButtons { get; }

        CallButtonTypes CallButtonType {get;}
        void OnSelected(BoardButton button, ICallButton previousSelectedItem);
        void OnUnselected(BoardButton button);

        bool IsPinable { get; }

        string DisplayTextLine1 { get; }
        string DisplayTextLine2 { get; }
    }
}
