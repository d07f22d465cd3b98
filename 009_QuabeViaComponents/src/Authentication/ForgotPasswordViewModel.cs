/*
 * Backs the forgot-password child window. Opening or closing it, through IsOpen, clears the user
 * name, email and message via a property-change listener. OK runs ResetPassword on a background
 * task and blocks further presses while it is pending. A continuation on the original
 * synchronization context then logs the result, and either shows an error message or closes the
 * window on status 200. Cancel only closes the window.
 */
using DrameNix.Common.Components.Core;
using DrameNix.Common.Models;
using DrameNix.Contracts;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using C9Logging.Contracts;

namespace QuabeVia.Components.Authentication
{
    public class ForgotPasswordViewModel : BindableBase, IForgotPasswordViewModel, IChildWindowViewModel
    {
        private readonly IForgotPasswordService _forgotPasswordService;
        private readonly ILogService _logService;
        private readonly PropertyChangeListener<ForgotPasswordViewModel> _propertyChangeListener;
        private string _email;
        private bool _isOpen;
        private string _message;
        private bool _pendingRequest;
        private string _userName;

        public ForgotPasswordViewModel(ILogService logService, IForgotPasswordService forgotPasswordService)
        {
            _logService = logService;
            _forgotPasswordService = forgotPasswordService;
            OkCommand = new RelayCommand(OnOk, CanOk);
            CancelCommand = new DelegateCommand(OnCancel);
            _propertyChangeListener = new PropertyChangeListener<ForgotPasswordViewModel>(this);
            // The listener calls OnIsOpen whenever IsOpen is reported changed, so each opening
            // starts with empty fields.
            _propertyChangeListener.Subscribe(nameof(IsOpen), (viewModel) => OnIsOpen());
        }

        public string Message
        {
            get => _message;
            set => SetProperty(ref _message, value);
        }

        public string UserName
        {
            get => _userName;
            set => SetProperty(ref _userName, value);
        }

        public bool IsOpen
        {
            get => _isOpen;
            set => SetProperty(ref _isOpen, value);
        }

        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        public ICommand OkCommand { get; set; }
        public ICommand CancelCommand { get; set; }

        private void OnIsOpen()
        {
            UserName = string.Empty;
            Email = string.Empty;
            Message = string.Empty;
        }

        /// <summary>
        /// Both fields must be non-empty, and no request may be in flight, which prevents a second
        /// reset while the first is still running.
        /// </summary>
        private bool CanOk() { return !string.IsNullOrEmpty(UserName) && !string.IsNullOrEmpty(Email) && !_pendingRequest; }

        private void OnCancel() { IsOpen = false; }

        private void OnOk()
        {
            // Set before the task starts so CanOk reports false immediately; it is cleared only in
            // the continuation.
            _pendingRequest = true;
            // The service call runs off the calling thread. The continuation is scheduled on the
            // synchronization context current at this point, so Message and IsOpen are set there.
            Task.Factory.StartNew(() => _forgotPasswordService.ResetPassword(UserName, Email))
                .ContinueWith(task =>
                {
                    // Cleared on every outcome, fault or not, so OK can be pressed again after a
                    // failure.
                    _pendingRequest = false;

                    if (task.IsFaulted)
                    {
                        _logService.Error($"Error occured on change password for user {UserName}");
                        Message = "Unable to reset password.";
                    }
                    else
                    {
                        // Any status other than 200 counts as a failure. The window stays open,
                        // shows the message, and the log records StatusMsg.
                        if (task.Result.Status != 200)
                        {
                            _logService.Error($"Error occured on change password for user {UserName} with status {task.Result.StatusMsg}");
                            Message = "Unable to reset password.";
                        }
                        else
                        {
                            _logService.Info($"Reset password successful for the user {UserName}.");
                            IsOpen = false;
                        }
                    }
                },
                      TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
