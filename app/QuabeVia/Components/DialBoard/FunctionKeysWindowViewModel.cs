/*
 * View model for the function keys panel, also usable as a Prism dialog. OpenCommand shows the
 * "FunctionKeysView" dialog without blocking and sets IsDocked false. CloseCommand raises
 * RequestClose and sets IsDocked true again. The three function commands each press the left,
 * middle or right key of IFunctionKeyService and log a KPI entry with that key's label. IsDocked
 * starts out true.
 */
using System;
using System.Windows.Input;
using C9Logging.Contracts;
using DrameNix.Common.FunctionKeys;
using Prism.Commands;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace QuabeVia.Components.DialBoard
{
    public class FunctionKeysWindowViewModel : BindableBase, IDialogAware
    {
        private readonly ILogService _logService;
        private readonly IDialogService _dialogService;
        private readonly IContainerProvider _container;
        private bool _isDocked;
        public IFunctionKeyService FunctionKeyService { get; }

        /// <summary>
        /// The container is asked for the main view model only on first Value access, not at
        /// construction.
        /// </summary>
        private readonly Lazy<IMainViewModel> _mainViewModel;
        
        public FunctionKeysWindowViewModel(ILogService logService, IFunctionKeyService functionKeyService, IDialogService dialogService, IContainerProvider container)
        {
            FunctionKeyService = functionKeyService;
            _logService = logService;
            _dialogService = dialogService;
            _container = container;
            
            _mainViewModel = new Lazy<IMainViewModel>(() => _container.Resolve<IMainViewModel>());

            IsDocked = true;

            CloseCommand = new DelegateCommand(() =>
            {
                // With no subscriber, RequestClose is null and only IsDocked changes; the dialog
                // result passed is null.
                RequestClose?.Invoke(null);
                IsDocked = true;
            });

            OpenCommand = new DelegateCommand(() =>
            {
                // Show does not block, and the callback is null, so nothing runs here when that
                // dialog later closes.
                _dialogService.Show("FunctionKeysView", new DialogParameters(), null);
                IsDocked = false;
            });
            
            Function1Command = new DelegateCommand(() =>
            {
                // The label is read after the press, so the log records whatever label the key has
                // after PressButton.
                FunctionKeyService.LeftFunctionKey.PressButton(true, false);
                _logService.Kpi($"Left function key '{FunctionKeyService.LeftFunctionKey.Label}' used on UI.");
            });

            Function2Command = new DelegateCommand(() =>
            {
                FunctionKeyService.MiddleFunctionKey.PressButton(true, false);
                _logService.Kpi($"Middle function key '{FunctionKeyService.MiddleFunctionKey.Label}' used on UI.");
            });

            Function3Command = new DelegateCommand(() =>
            {
                FunctionKeyService.RightFunctionKey.PressButton(true, false);
                _logService.Kpi($"Right function key '{FunctionKeyService.RightFunctionKey.Label}' used on UI.");
            });
            
            // A command that does nothing when executed.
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
            // SetProperty raises PropertyChanged only when the value actually changes.
            set => SetProperty(ref _isDocked, value);
        }
        
        /// <summary>
        /// Always true, so the dialog service may close this dialog at any time.
        /// </summary>
        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
        }

        public string Title => "Function Keys";
        public event Action<IDialogResult> RequestClose;
    }
}
