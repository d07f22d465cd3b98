/*
 * View model for one slot on the button board, identified by its number and page, that records
 * which call button is assigned there and whether that slot latches and is pinned. Assigning
 * SelectedCallButton drives the rest: it recomputes the toggle and latch-only flags, tells the old
 * and new call buttons about the change, clears Pinned and derives LatchOn. On page 1, a float
 * call button instead pins the slot and queues the board's PinButtonCommand on the dispatcher.
 * Both constructors build the slot with SuppressDirtyEvent on, and the initial selection cannot
 * trigger the float pinning.
 */
using System;
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Wpf.Settings.CallButtons;
using DrameNix.Common;
using DrameNix.Common.DispatcherProvider;
using QuabeVia.Components;
using Prism.Commands;
using System.Windows;
using System.Windows.Input;

namespace C9ButtonBoard.Wpf.Settings
{
    /// <summary>
    /// LatchOn, Pinned and SelectedCallButton set IsDirty when they change, while the display flags
    /// CanToggleLatch and CanDisplayLatchOnly do not.
    /// </summary>
    public class BoardButton : SavableViewModelBase
    {
        private readonly IButtonBoardViewModel _buttonBoardViewModel;
        private readonly IDispatcherProvider _dispatcherProvider;
        private bool _latchOn;
        private ICallButton _selectedCallButton;
        private bool _pinned;
        private bool _suppressFloatOnSelect;

        /// <summary>
        /// The slot's latch and pin state is derived from the call button passed in, through the
        /// SelectedCallButton setter.
        /// </summary>
        public BoardButton(IButtonBoardPresenter buttonBoardPresenter, IButtonBoardViewModel buttonBoardViewModel, IDispatcherProvider dispatcherProvider, int number, int pageNumber,
            ICallButton selectedCallButton = null)
        {
            // Construction runs between SuppressDirtyEvent true and false, so the setter calls
            // below that mark IsDirty happen while it is on.
            SuppressDirtyEvent = true;
            _buttonBoardViewModel = buttonBoardViewModel;
            _dispatcherProvider = dispatcherProvider;
            ButtonBoardPresenter = buttonBoardPresenter;
            Number = number;
            PageNumber = pageNumber;
            LatchCommand = new DelegateCommand(() =>
            {
                LatchToggled(true);
            });
            MomentaryCommand = new DelegateCommand(() =>
            {
                LatchToggled(false);
            });
            // The flag is raised only around the initial assignment, so a float button given at
            // construction does not pin the slot or queue PinButtonCommand.
            _suppressFloatOnSelect = true;
            SelectedCallButton = selectedCallButton;
            _suppressFloatOnSelect = false;
            // ClearCommand goes through the full setter, so clearing unselects the old call button
            // and resets LatchOn and Pinned to false.
            ClearCommand = new DelegateCommand(() =>
            {
                SelectedCallButton = null;
            });
            SuppressDirtyEvent = false;
        }

        /// <summary>
        /// This overload restores saved latch and pin state on top of the selected call button.
        /// </summary>
        public BoardButton(IButtonBoardPresenter buttonBoardPresenter, IButtonBoardViewModel buttonBoardViewModel, IDispatcherProvider dispatcherProvider, int number, int pageNumber, bool latchOn, bool isPinned,
            ICallButton selectedCallButton = null)
        {
            SuppressDirtyEvent = true;
            _buttonBoardViewModel = buttonBoardViewModel;
            _dispatcherProvider = dispatcherProvider;
            ButtonBoardPresenter = buttonBoardPresenter;
            Number = number;
            PageNumber = pageNumber;
            LatchCommand = new DelegateCommand(() =>
            {
                LatchToggled(true);
            });
            MomentaryCommand = new DelegateCommand(() =>
            {
                LatchToggled(false);
            });
            _suppressFloatOnSelect = true;
            SelectedCallButton = selectedCallButton;
            _suppressFloatOnSelect = false;
            ClearCommand = new DelegateCommand(() =>
            {
                SelectedCallButton = null;
            });
            // These fields are written after the selection, so the stored values replace whatever
            // the setter derived, and no change notification is raised for them.
            _latchOn = latchOn;
            _pinned = isPinned;
            SuppressDirtyEvent = false;
        }

        public bool LatchOn
        {
            get => _latchOn;
            set
            {
                if (SetProperty(ref _latchOn, value))
                {
                    IsDirty = true;
                }
            }
        }

        public bool Pinned
        {
            get => _pinned;
            set
            {
                if (SetProperty(ref _pinned, value))
                {
                    IsDirty = true;
                }
            }
        }

        private bool _canDisplayLatchOnly;
        public bool CanDisplayLatchOnly
        {
            get => _canDisplayLatchOnly;
            set => SetProperty(ref _canDisplayLatchOnly, value);
        }

        public ICallButton SelectedCallButton
        {
            get => _selectedCallButton;
            set
            {

                // Reassigning the current call button returns here, so OnUnselected and OnSelected
                // are not called again and Pinned and LatchOn keep their values.
                if (_selectedCallButton == value)
                {
                    return;
                }

                // The previous button is kept so it can be told it was unselected and passed to
                // the new button's OnSelected.
                var oldSelectedCallButton = _selectedCallButton;
                if (SetProperty(ref _selectedCallButton, value))
                {
                    // Latch can be toggled only when the selected button allows both modes; a
                    // ring-down button that cannot toggle is shown as latch only.
                    CanToggleLatch = SelectedCallButton != null && SelectedCallButton.Mode == ButtonBoardButtonClickMode.Both;
                    if (SelectedCallButton != null && !CanToggleLatch && SelectedCallButton.CallButtonType == CallButtonType.RingDown)
                    {
                        CanDisplayLatchOnly = true;
                    }
                    else
                    {
                        CanDisplayLatchOnly = false;
                    }
                    Pinned = false;
                    IsDirty = true;
                }

                // The old button is notified before the new one, and both calls happen after the
                // backing field already holds the new value.
                if (oldSelectedCallButton != null)
                {
                    oldSelectedCallButton.OnUnselected(this);
                }

                value?.OnSelected(this, oldSelectedCallButton);

                // With no linked first-page slot at the same location, the slot is never left
                // pinned by a selection, apart from the float case below.
                if (FirstPageSameLocationBoardButton == null)
                {
                    Pinned = false;
                }

                // Example: a Hoot button in Both mode gives CanToggleLatch true and LatchOn true,
                // and a RingDown button in Both mode gives CanToggleLatch true and LatchOn false.
                // A RingDown button in Latch mode gives CanDisplayLatchOnly true and LatchOn true.
                if (_selectedCallButton == null)
                {
                    LatchOn = false;
                }
                else
                {
                    // Latch is on for latch-mode buttons, and also for shout-down and hoot buttons that
                    // allow both modes.
                    LatchOn = _selectedCallButton.Mode == ButtonBoardButtonClickMode.Latch ||
                        ((_selectedCallButton.CallButtonType == CallButtonType.ShoutDown || _selectedCallButton.CallButtonType == CallButtonType.Hoot) && _selectedCallButton.Mode == ButtonBoardButtonClickMode.Both);
                }

                // Pinned is set at once, but PinButtonCommand runs later through BeginInvoke,
                // after this setter and any caller's remaining steps have finished.
                if (PageNumber == 1 && value is FloatCallButton && !_suppressFloatOnSelect)
                {
                    Pinned = true;
                    _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() => { _buttonBoardViewModel.PinButtonCommand.Execute(this); }));
                }
            }
        }

        public int Number { get; }
        public int PageNumber { get; }
        public ICommand LatchCommand { get; }
        public ICommand MomentaryCommand { get; }
        /// <summary>
        /// Other code sets this link, and while it is null every selection clears Pinned.
        /// </summary>
        public BoardButton FirstPageSameLocationBoardButton { get; set; }
        public ICommand ClearCommand { get; private set; }

        /// <summary>
        /// Backs both commands: LatchCommand passes true and MomentaryCommand passes false. The
        /// choice is also logged when the selected button is a non-multicast hoot button.
        /// </summary>
        private void LatchToggled(bool latch)
        {
            LatchOn = latch;
            if (SelectedCallButton is NonMulticastHootButtonBoardButton hootButton)
            {
                hootButton.LogNonMulticastHootMomentaryOrLatchingKpi(latch);
            }
        }

        private IButtonBoardPresenter ButtonBoardPresenter { get; }

        private bool _canToggleLatch;

        public bool CanToggleLatch
        {
            get => _canToggleLatch;
            set => SetProperty(ref _canToggleLatch, value);
        }

        /// <summary>
        /// Computed on each read from the board's current button count, and nothing in this class
        /// raises a change notification for it.
        /// </summary>
        public Thickness ButtonBoxMargin
        {
            get
            {
                // With more than 16 buttons, slots 6 and 18 get a 20-unit right margin and slots 7
                // and 19 a 10-unit left margin, widening the gap between them. Every other case
                // gets a uniform margin of 1.
                if (_buttonBoardViewModel.Buttons.Count > 16)
                {
                    switch (Number)
                    {
                        case 6:
                        case 18:
                            return new Thickness(1d, 1d, 20d, 1d);
                        case 7:
                        case 19:
                            return new Thickness(10d, 1d, 1d, 1d);
                    }
                }
                return new Thickness(1d, 1d, 1d, 1d);
            }
        }
    }
}
