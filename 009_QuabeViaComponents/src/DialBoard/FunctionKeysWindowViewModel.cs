/*
 * Backs the function keys panel, acting both as a docked view model and as a Prism dialog. Opening
 * shows the FunctionKeysView dialog and marks the panel undocked; closing raises RequestClose and
 * marks it docked again, so IsDocked tracks which form is showing. The three function commands
 * press the left, middle and right keys of the shared function key service and log a KPI entry
 * with each key's label.
 */
using System;
using System.Windows.Input;
using DrameNix.Common.FunctionKeys;
using DrameNix.Contracts;
using Prism.Commands;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using C9Logging.Contracts;

namespace QuabeVia.Components.DialBoard
{
    public class FunctionKeysWindowViewModel : BindableBase, IDialogAware
    {
        private readonly ILogService _logService;
        private readonly IDialogService _dialogService;
        private readonly IContainerProvider _container;
        private bool _isDocked;
        private readonly Lazy<IMainViewModel> _mainViewModel;

        public IFunctionKeyService FunctionKeyService { get; }

        public FunctionKeysWindowViewModel(ILogService logService, IFunctionKeyService functionKeyService, IDialogService dialogService, IContainerProvider container)
        {
            FunctionKeyService = functionKeyService;
            _logService = logService;
            _dialogService = dialogService;
            _container = container;

            _mainViewModel = new Lazy<IMainViewModel>(() => _container.Resolve<IMainViewModel>());

            // Starts docked, which is the panel's state before any dialog has been opened.
            IsDocked = true;

            CloseCommand = new DelegateCommand(() =>
            {
                // A null dialog result is passed; if nothing is subscribed, only IsDocked changes.
                RequestClose?.Invoke(null);
                IsDocked = true;
            });

            OpenCommand = new DelegateCommand(() =>
            {
                _dialogService.Show("FunctionKeysView", new DialogParameters());
                IsDocked = false;
            });

            Function1Command = new DelegateCommand(() =>
            {
                // The label is read after the press, so if pressing changes it, the log records
                // the new label.
                FunctionKeyService.LeftFunctionKey.PressButton();
                _logService.Kpi($"Left function key '{FunctionKeyService.LeftFunctionKey.Label}' used on UI.");
            });

            Function2Command = new DelegateCommand(() =>
            {
                FunctionKeyService.MiddleFunctionKey.PressButton();
                _logService.Kpi($"Middle function key '{FunctionKeyService.MiddleFunctionKey.Label}' used on UI.");
            });

            Function3Command = new DelegateCommand(() =>
            {
                FunctionKeyService.RightFunctionKey.PressButton();
                _logService.Kpi($"Right function key '{FunctionKeyService.RightFunctionKey.Label}' used on UI.");
            });

            EmptyCommand = new DelegateCommand(() =>
            {
            });
        }

        public ICommand CloseCommand { get; }

        public ICommand OpenCommand { get; }

        public ICommand Function1Command { get; }

        public ICommand Function2Command { get; }

        public ICommand Function3Command { get; }

        public ICommand EmptyCommand { get; }

        public bool IsDocked
        {
            get => _isDocked;
            set => SetProperty(ref _isDocked, value);
        }

        public bool CanCloseDialog()
        {
            // Closing is never refused, so a RequestClose always closes the dialog.
            return true;
        }

        public void OnDialogClosed()
        {
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
        }

        /// <summary>
        /// Shown by Prism's dialog service as the dialog window's title.
        /// </summary>
        public string Title => "Function Keys";

        public event Action<IDialogResult> RequestClose;
    }
}
