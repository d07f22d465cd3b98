/*
 * Holds the state of one slot on a paged button board: the call button bound to it, whether it
 * latches, and whether it is pinned. Assigning SelectedCallButton drives the rest: it recomputes
 * CanToggleLatch and CanDisplayLatchOnly, tells the old and new call buttons about the change,
 * derives LatchOn from the call button's mode and type, and on page 1 auto-pins float buttons
 * through the presenter. LatchCommand and MomentaryCommand let the user override LatchOn, and
 * ButtonBoxMargin spaces the slot according to the board's button count.
 */
using DrameNix.Common.DispatcherProvider;
using QuabeVia.Components.Settings.ButtonBoard.CallButtons;
using Prism.Commands;
using System;
using System.Windows;
using System.Windows.Input;

namespace QuabeVia.Components.Settings.ButtonBoard
{
    public class BoardButton : SavableViewModelBase
    {
        private readonly IDispatcherProvider _dispatcherProvider;
        private bool _latchOn;
        private ICallButton _selectedCallButton;
        private bool _pinned;
        private bool _suppressFloatOnSelect;
        private bool _canToggleLatch;
        private bool _canDisplayLatchOnly;

        /// <summary>
        /// SelectedCallButton is assigned while _suppressFloatOnSelect is true, so a float button
        /// passed in here is never auto-pinned or sent to PinButtonCommand; SuppressDirtyEvent
        /// stays true for the whole setup.
        /// </summary>
        public BoardButton(IButtonBoardPresenter buttonBoardPresenter, IDispatcherProvider dispatcherProvider, int number, int pageNumber, ICallButton selectedCallButton = null) 
        {
            SuppressDirtyEvent = true;
            _dispatcherProvider = dispatcherProvider;
            ButtonBoardPresenter = buttonBoardPresenter;
            Number = number;
            PageNumber = pageNumber;
            LatchCommand = new DelegateCommand(() => { LatchToggled(true); });
            MomentaryCommand = new DelegateCommand(() => { LatchToggled(false); });
            _suppressFloatOnSelect = true;
            SelectedCallButton = selectedCallButton;
            _suppressFloatOnSelect = false;
            ClearCommand = new DelegateCommand(() => SelectedCallButton = null);
            SuppressDirtyEvent = false;
        }

        /// <summary>
        /// Takes latch and pin state as given: _latchOn and _pinned are written to the fields after
        /// SelectedCallButton, which overrides the values its setter derived and skips the LatchOn
        /// and Pinned setters that mark the slot dirty.
        /// </summary>
        public BoardButton(IButtonBoardPresenter buttonBoardPresenter, IDispatcherProvider dispatcherProvider, int number, int pageNumber, bool latchOn, bool isPinned, ICallButton selectedCallButton = null) 
        {
            SuppressDirtyEvent = true;
            _dispatcherProvider = dispatcherProvider;
            ButtonBoardPresenter = buttonBoardPresenter;
            Number = number;
            PageNumber = pageNumber;
            LatchCommand = new DelegateCommand(() => { LatchToggled(true); });
            MomentaryCommand = new DelegateCommand(() => { LatchToggled(false); });
            _suppressFloatOnSelect = true;
            SelectedCallButton = selectedCallButton;
            _suppressFloatOnSelect = false;
            ClearCommand = new DelegateCommand(() => SelectedCallButton = null);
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
                if (_selectedCallButton == value)
                {
                    return;
                }
                
                var previousValue = _selectedCallButton;
                if (SetProperty(ref _selectedCallButton, value))
                {
                    // Latch can be toggled only when Mode is Both, and a RingDown button with any
                    // other mode shows latch state without a toggle. Any real change also unpins
                    // the slot.
                    CanToggleLatch = SelectedCallButton != null && SelectedCallButton.Mode == ButtonBoardButtonClickMode.Both;
                    if (SelectedCallButton != null && !CanToggleLatch && SelectedCallButton.CallButtonType == CallButtonTypes.RingDown)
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

                // The old call button is released before the new one is told it was selected, and
                // the new one receives the old one, which may be null.
                if (previousValue != null)
                {
                    previousValue.OnUnselected(this);
                }
                if (value != null)
                {
                    value.OnSelected(this, previousValue);
                }
                // Pinning is cleared whenever FirstPageSameLocationBoardButton is not set.
                if (FirstPageSameLocationBoardButton == null)
                {
                    Pinned = false;
                }
                // LatchOn default: Latching mode gives true, and Hoot or Intercom with Mode Both
                // gives true; every other case, including null, gives false. For example, a Hoot
                // in Both mode latches by default but a RingDown in Both mode does not.
                if (_selectedCallButton == null)
                {
                    LatchOn = false;
                }
                else
                {
                    LatchOn = (_selectedCallButton.Mode == ButtonBoardButtonClickMode.Latching
                               || ((_selectedCallButton.CallButtonType == CallButtonTypes.Hoot ||
                                    _selectedCallButton.CallButtonType == CallButtonTypes.Intercom) &&
                                   _selectedCallButton.Mode == ButtonBoardButtonClickMode.Both));
                }
                // A float button chosen on page 1 after construction pins itself at once.
                // PinButtonCommand is queued with BeginInvoke, so it runs on the dispatcher after
                // this setter returns rather than inside it.
                if (PageNumber == 1 && value is FloatCallButton && _suppressFloatOnSelect == false)
                {
                    Pinned = true;
                    _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        ButtonBoardPresenter.ViewModel.PinButtonCommand.Execute(this);
                    }));
                }
            }
        }

        public BoardButton FirstPageSameLocationBoardButton { get; set; }
        public ICommand ClearCommand { get; private set; }

        /// <summary>
        /// Backs LatchCommand (true) and MomentaryCommand (false); for a non-multicast hoot button
        /// the choice is also passed to its KPI logging.
        /// </summary>
        private void LatchToggled(bool latch)
        {
            LatchOn = latch;

            if (SelectedCallButton is NonMulticastHootButtonBoardButton nmHootButtonBoardButton)
            {
                nmHootButtonBoardButton.LogNonMulticastHootMomentaryOrLatchingKpi(latch);
            }
        }

        public bool CanToggleLatch
        {
            get => _canToggleLatch;
            set => SetProperty(ref _canToggleLatch, value);
        }

        /// <summary>
        /// Only when the board holds more than 16 buttons, slots 6 and 18 get a 20-unit right
        /// margin and slots 7 and 19 a 10-unit left margin, which widens the gap between them;
        /// every other case gets 1 on all sides.
        /// </summary>
        public Thickness ButtonBoxMargin
        {
            get
            {
                if (ButtonBoardPresenter.ViewModel.Buttons.Count > 16)
                {
                    switch (Number)
                    {
                        case 6:
                        case 18: return new Thickness(1, 1, 20, 1);
                        case 7:
                        case 19: return new Thickness(10, 1, 1, 1);
                    }
                }
                return new Thickness(1, 1, 1, 1);
            }
        }

        private IButtonBoardPresenter ButtonBoardPresenter { get; }

        public int Number { get; }
        public int PageNumber { get; }

        public ICommand LatchCommand { get; }

        public ICommand MomentaryCommand { get; }
    }
}
