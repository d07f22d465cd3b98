/*
 * Holds the editing state of one button board: the full button list, the page of buttons on
 * screen, the page picker, the available call buttons and the selected board button. Three
 * properties keep the page choice in step. Pages sets the TargetPage that matches CurrentPage, a
 * new TargetPage updates CurrentPage and runs GoToPageCommand, and CurrentPage looks TargetPage up
 * again in Pages. The commands are public settable properties, and each is invoked with ?., so an
 * unassigned command is skipped. Leaving the view asks for confirmation while any Page or
 * BoardButton is dirty.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Subjects;
using System.Windows.Input;
using C9ButtonBoard.Wpf.Settings.CallButtons;
using C9Logging.Contracts;
using DrariRia.Dto;
using DrameNix.Common.Command;
using DrameNix.Common.Controls.Dialog;
using DrameNix.Common.Controls.Notification;
using DrameNix.Common.Events;
using DrameNix.Common.Services;
using DrameNix.Common.Wpf.Components;
using DrameNix.Contracts;
using QuabeVia.Components;
using QuabeVia.Components.Authentication.LoginServices;
using Prism.Commands;
using Prism.Ioc;
using Prism.Mvvm;

namespace C9ButtonBoard.Wpf.Settings
{
    /// <summary>
    /// Page picker entry. Name holds the page number as text and is parsed by the view model.
    /// IsDirty is set when CustomLabel is edited, and it makes OnUnloaded ask before leaving.
    /// </summary>
    public class Page : IAutoCompletable, IMultiAutoCompletable
    {
        public string Name { get; set; }
        public string CustomLabel { get; set; }
        public bool IsDirty { get; set; }
        public bool IsSelectable { get; set; } = true;
        public bool IsVisible { get; } = true;
        public string[] MultiSearch { get; }
    }

    public class ButtonBoardViewModel : DirtySelectableViewModelBase, IButtonBoardViewModel
    {
        private readonly IDialogService _dialogService;
        private string _boardName;
        private int _boardWidth;
        private int _currentPage;
        private string _currentCustomPageLabel;
        private ICommand _mouseWheelCommand;
        /// <summary>
        /// Created on first read and reused afterwards.
        /// </summary>
        public ICommand MouseWheelCommand => _mouseWheelCommand ??= new DelegateCommand<MyMouseWheelInfo>(MouseWheelCommandExecute);
        
        private ObservableCollection<ICallButton> _callButtons;
        private ObservableCollection<BoardButton> _buttons;
        private ObservableCollection<BoardButton> _currentPageButtons;
        private ObservableCollection<Page> _pages;
        private Page _targetPage;
        private bool _pagesOpen;
        private int _minPage;
        private int _maxPage;
        private ICallButton _selectedCallButton;
        private BoardButton _selectedButton;
        private bool _canPin;
        private bool _enabled;
        private IButtonBoardViewModel _content;
        private bool _visible;
        private readonly ILogService _logService;
        private readonly Lazy<ICloseableMainView> _mainViewModel;
        public Subject<object> RefreshSubject { get; set; }

        public ButtonBoardViewModel(IDialogService dialogService, ILoginDataManager loginDataManager, IContainerProvider containerProvider, ILogService logService)
        {
            _dialogService = dialogService;
            LoginDataManager = loginDataManager;
            _logService = logService;
            // Resolved from the container only when CloseViewCommand is first read, not in the
            // constructor.
            _mainViewModel = new Lazy<ICloseableMainView>(() => containerProvider.Resolve<ICloseableMainView>());
        }

        public ICommand PageUpCommand { get; set; }
        public ICommand PageDownCommand { get; set; }
        public ICommand GoToPageCommand { get; set; }
        public ICommand ClearOutSelectionCommand { get; set; }
        public ICommand LoadedCommand { get; set; }
        public ICommand UnloadedCommand { get; set; }
        public ICommand SelectButton { get; set; }
        public DelegateCommand SaveLayoutCommand { get; set; }
        public ICommand CloseViewCommand => _mainViewModel.Value.CloseCommand;
        public ICommand CancelCommand { get; set; }

        /// <summary>
        /// This is to let the UI change page when the user selects "Go To"
        /// </summary>
        public ObservableCollection<Page> Pages
        {
            get => _pages;
            set
            {
                // Setting a new list reselects the page matching CurrentPage from it, or none,
                // before recomputing the bounds. Every Name
                // must parse as an int, because int.Parse throws otherwise, and an empty list
                // throws from Min.
                if (SetProperty(ref _pages, value))
                {
                    // The field is set directly and the TargetPage notification is raised by hand.
                    // The TargetPage setter ignores null, so going through it would keep the
                    // previous page when the new list has no match.
                    SetProperty(ref _targetPage, value?.FirstOrDefault(p => p.Name == $"{CurrentPage}"), nameof(TargetPage));
                    if (Pages != null)
                    {
                        // Names "1", "2" and "5" give MinPage 1 and MaxPage 5; gaps between page
                        // numbers are not checked.
                        MinPage = _pages.Min(p => int.Parse(p.Name));
                        MaxPage = _pages.Max(p => int.Parse(p.Name));
                    }
                }
            }
        }

        public int MinPage
        {
            get => _minPage;
            set => SetProperty(ref _minPage, value);
        }

        public int MaxPage
        {
            get => _maxPage;
            set => SetProperty(ref _maxPage, value);
        }

        public bool PagesOpen
        {
            get => _pagesOpen;
            set => SetProperty(ref _pagesOpen, value);
        }

        /// <summary>
        /// This is to let the UI select the page in the drop down. It will also set the Current Page
        /// </summary>
        public Page TargetPage
        {
            get => _targetPage;
            set
            {
                // A null page, or one without a Name, is ignored, so this setter never clears the
                // selection; only the Pages setter can.
                if (value?.Name == null)
                {
                    return;
                }
                // A Name that is not an int is still stored as TargetPage, but CurrentPage, the
                // command and the label are left unchanged.
                if (SetProperty(ref _targetPage, value) && int.TryParse(value.Name, out int pageNumber))
                {
                    // When this setter is reached from the CurrentPage setter, the numbers already
                    // match, so GoToPageCommand runs only for a pick made in the drop-down.
                    // Setting CurrentPage re-enters this setter with the same Page object, and
                    // SetProperty treats that as no change.
                    if (CurrentPage != pageNumber)
                    {
                        CurrentPage = pageNumber;
                        GoToPageCommand?.Execute(CurrentPage);
                    }

                    // The label now equals the page's own CustomLabel, so the
                    // CurrentCustomPageLabel setter does not mark the page dirty.
                    CurrentCustomPageLabel = TargetPage.CustomLabel;
                }
            }
        }

        /// <summary>
        /// This is a collection of the available buttons to select when setting up button board
        /// </summary>
        public ObservableCollection<ICallButton> CallButtons
        {
            get => _callButtons;
            set => SetProperty(ref _callButtons, value);
        }

        public ICallButton SelectedCallButton
        {
            get => _selectedCallButton;
            set
            {
                if (SetProperty(ref _selectedCallButton, value))
                {
                    // With no board button selected, the choice is only remembered. Otherwise it
                    // is written into that button's SelectedCallButton.
                    if (_selectedButton == null)
                    {
                        return;
                    }

                    SelectedButton.SelectedCallButton = value;
                }
            }
        }

        public BoardButton SelectedButton
        {
            get => _selectedButton;
            set => SetProperty(ref _selectedButton, value);
        }

        public event EventHandler CheckVersionEvent;

        /// <summary>
        /// This is the BoardButtons that represent the full button Layout for button board
        /// </summary>
        public ObservableCollection<BoardButton> Buttons
        {
            get => _buttons;
            set => SetProperty(ref _buttons, value);
        }
        
        /// <summary>
        /// This is the 24 buttons you see when using button board that is based on the current page number
        /// </summary>
        public ObservableCollection<BoardButton> CurrentPageButtons
        {
            get => _currentPageButtons;
            set => SetProperty(ref _currentPageButtons, value);
        }

        public int TotalButtonCount { get; set; }
        
        public string BoardName
        {
            get => _boardName;
            set
            {
                if (SetProperty(ref _boardName, value))
                {
                    // Only the exact name "C9ButtonBoard" allows pinning. It is the same name for
                    // which ButtonBoardTemplateSelector picks the extended template.
                    CanPin = value == "C9ButtonBoard";
                }
            }
        }

        public bool CanPin
        {
            get => _canPin;
            set => SetProperty(ref _canPin, value);
        }
        
        public string CurrentCustomPageLabel
        {
            get => _currentCustomPageLabel;
            set
            {
                if (SetProperty(ref _currentCustomPageLabel, value))
                {
                    // The go-to-page call button whose Number equals CurrentPage takes the same
                    // label. If none matches, only the page's label changes.
                    GoToPageCallButton goToPageCallButton = CallButtons.OfType<GoToPageCallButton>().FirstOrDefault(b => b.Number == CurrentPage);
                    
                    if (goToPageCallButton != null) 
                        goToPageCallButton.CustomLabel = value;

                    // The page is marked dirty only when its label really differs.
                    // SaveLayoutCommand then re-checks CanExecute so that saving can become
                    // available.
                    if (TargetPage.CustomLabel != value)
                    {
                        TargetPage.CustomLabel = value;
                        TargetPage.IsDirty = true;
                        SaveLayoutCommand.RaiseCanExecuteChanged();
                    }
                }
            }
        }

        public int BoardWidth
        {
            get => _boardWidth; 
            set => SetProperty(ref _boardWidth, value);
        }
        
        public int CurrentPage
        {
            get => _currentPage;
            set
            {
                if (SetProperty(ref _currentPage, value))
                {
                    // If Pages has no entry named after the new number, the lookup yields null.
                    // The TargetPage setter ignores null, so the old page stays selected.
                    TargetPage = Pages.FirstOrDefault(p => p.Name == $"{CurrentPage}");
                }
            }
        }

        public ILoginDataManager LoginDataManager { get; set; }
        public ICommand PinButtonCommand { get; set; }
        public ICommand ClearPageCommand { get; set; }
        public ICommand ClearAllCommand { get; set; }

        private void MouseWheelCommandExecute(MyMouseWheelInfo e)
        {
            // Wheel input is ignored while PagesOpen is true.
            if (_pagesOpen)
            {
                return;
            }
            // A positive Delta pages up and a negative Delta pages down, with the wheel info
            // passed on as the command parameter. A Delta of zero does nothing.
            if (e.Delta > 0)
            {
                PageUpCommand?.Execute(e);
            }
            else if (e.Delta < 0)
            {
                PageDownCommand?.Execute(e);
            }
        }

        private void Save()
        {
            SaveLayoutCommand?.Execute();
        }

        public override void OnLoaded()
        {
            // LoadedCommand runs before the base load handling. After that, a KPI entry is logged
            // and CheckVersionEvent is raised with null event args.
            LoadedCommand?.Execute(null);
            base.OnLoaded();

            _logService.Kpi("View Button Board clicked");
            CheckVersionEvent?.Invoke(this, null);
        }

        public override bool OnUnloaded()
        {
            // A null Pages list counts as having no dirty pages.
            if ((Pages != null && Pages.Any(p => p.IsDirty)) || Buttons.Any(b => b.IsDirty))
            {
                // Any dialog result other than true returns false, which keeps the view loaded
                // without cancelling anything.
                if (_dialogService.ShowDialog("Unsaved Changes", "You have unsaved changes! Are you sure you want to leave this page?", DialogType.YesNo) != true)
                {
                    return false;
                }
            }

            // Once the user confirms, or nothing is dirty, the save status is reset. CancelCommand
            // runs, then UnloadedCommand, and then the base unload.
            Saved = SaveStatus.None;

            CancelCommand?.Execute(null);

            UnloadedCommand?.Execute(null);

            return base.OnUnloaded();
        }

        /// <summary>
        /// Unloads without the unsaved-changes prompt, the save-status reset or CancelCommand, and
        /// ignores the base result.
        /// </summary>
        public void BaseOnUnloaded()
        {
            UnloadedCommand?.Execute(null);
            base.OnUnloaded();
        }

        public IButtonBoardViewModel Content
        {
            get => _content;
            set => SetProperty(ref _content, value);
        }

        public override bool Enabled
        {
            get => _enabled;
            set => SetProperty(ref _enabled, value);
        }

        public override bool Visible
        {
            get => _visible;
            set => SetProperty(ref _visible, value);
        }

        /// <summary>
        /// The explicit implementation forwards to the inherited Saved, so the interface and the
        /// base class share one value.
        /// </summary>
        SaveStatus IButtonBoardViewModel.Saved
        {
            get => base.Saved;
            set => base.Saved = value;
        }
    }
}
