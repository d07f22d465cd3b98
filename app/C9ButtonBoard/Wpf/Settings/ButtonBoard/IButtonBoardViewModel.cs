/*
 * Declares a selectable button-board editor view model. It holds pages of BoardButton items, a
 * list of ICallButton entries to assign, the current selections, paging and save state, and
 * commands for loading, pinning, clearing, cancelling and saving. A Reactive Subject and an event
 * carry refresh and version-check signals.
 */
#region Usings

using System;
using System.Collections.ObjectModel;
using System.Reactive.Subjects;
using System.Windows.Input;
using DrameNix.Common.Controls.Notification;
using C9ButtonBoard.Wpf.Settings.CallButtons;
using QuabeVia.Components;
using Prism.Commands;

#endregion

namespace C9ButtonBoard.Wpf.Settings
{
    public interface IButtonBoardViewModel : ISelectableViewModel
    {
        ICommand LoadedCommand { get; set; }

        ICommand UnloadedCommand { get; set; }

        ICommand SelectButton { get; set; }

        string CurrentCustomPageLabel { get; set; }

        string BoardName { get; set; }

        bool CanPin { get; set; }

        /// <summary>
        /// Set-only, so code using this interface can push a width in but cannot read it back.
        /// </summary>
        int BoardWidth { set; }

        int CurrentPage { get; set; }

        bool IsDirty { get; set; }

        SaveStatus Saved { get; set; }

        ObservableCollection<Page> Pages { get; set; }

        Page TargetPage { get; set; }

        int TotalButtonCount { get; set; }

        ICommand PinButtonCommand { get; set; }

        ICommand ClearPageCommand { get; set; }

        ICommand ClearAllCommand { get; set; }

        ICommand CancelCommand { get; set; }

        ObservableCollection<ICallButton> CallButtons { get; set; }

        ObservableCollection<BoardButton> Buttons { get; set; }

        ObservableCollection<BoardButton> CurrentPageButtons { get; set; }

        ICallButton SelectedCallButton { get; set; }

        BoardButton SelectedButton { get; set; }

        /// <summary>
        /// The four paging and selection commands are set-only here, so code reading through this
        /// interface cannot execute them.
        /// </summary>
        ICommand PageUpCommand { set; }

        ICommand PageDownCommand { set; }

        ICommand GoToPageCommand { set; }

        ICommand ClearOutSelectionCommand { set; }

        /// <summary>
        /// Typed as a Prism DelegateCommand, so callers can raise RaiseCanExecuteChanged on it.
        /// </summary>
        DelegateCommand SaveLayoutCommand { get; set; }

        ICommand CloseViewCommand { get; }

        Subject<object> RefreshSubject { get; set; }

        void BaseOnUnloaded();

        IButtonBoardViewModel Content { get; set; }
        event EventHandler CheckVersionEvent;
    }
}
