using C9Logging.Contracts;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Models;
using DrameNix.Common.Wpf.Command;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;

namespace QuabeVia.Components.Authentication
{
    /// <summary>
    /// Forgot password view model.
    /// </summary>
    public class ForgotPasswordViewModel : BindableBase, IForgotPasswordViewModel
    {
        /// <summary>
        /// Logger.
        /// </summary>
        private readonly ILogService _logService;

        /// <summary>
        /// Forgot Password service.
        /// </summary>
        private readonly IForgotPasswordService _forgotPasswordService;

        /// <summary>
        /// Property change listener.
        /// </summary>
        private readonly PropertyChangeListener<ForgotPasswordViewModel> _propertyChangeListener;

        /// <summary>
        /// User email.
        /// </summary>
        private string _email;

        /// <summary>
        /// Flag indicating is the child window open.
        /// </summary>
        private bool _isOpen;

        /// <summary>
        /// Flag indicating is there a pending login request.
        /// The behavior is used to prevent mutiple forgot password requests at the same time.
        /// </summary>
        private bool _pendingRequest;

        /// <summary>
        /// Reset password message.
        /// </summary>
        private string _message;

        /// <summary>
        /// User name.
        /// </summary>
        private string _userName;

        /// <summary>
        /// Initializes a new instance of the <see cref="ForgotPasswordViewModel"/> class.
        /// </summary>
        /// <param name="logService">Log Service.</param>
        /// <param name="forgotPasswordService">Forgot Password Service.</param>
        public ForgotPasswordViewModel(
            ILogService logService,
            IForgotPasswordService forgotPasswordService)
        {
            _logService = logService;
            _forgotPasswordService = forgotPasswordService;
            // OK is enabled only while both UserName and Email are non-empty and no reset request
            // is pending.
            OkCommand = new RelayCommand(OnOk, CanOk);
            ClickEmailAddressCommand = new RelayCommand(OnClickEmailAddress);
            CancelCommand = new DelegateCommand(OnCancel);

            // The listener calls OnIsOpen on every IsOpen change, so the fields are cleared both
            // when the window opens and when it closes.
            _propertyChangeListener = new PropertyChangeListener<ForgotPasswordViewModel>(this);

            _propertyChangeListener.Subscribe(
                nameof(IsOpen),
                _ =>
                    OnIsOpen());
        }

        /// <summary>
        /// Gets or sets Reset password message.
        /// </summary>
        public string Message
        {
            get => _message;
            set => SetProperty(ref _message, value);
        }

        /// <summary>
        /// Gets or sets the user name.
        /// </summary>
        public string UserName
        {
            get => _userName;
            // All whitespace is removed, not only the ends, so " j doe " is stored as "jdoe"; a
            // null value is stored as an empty string.
            set => SetProperty(ref _userName, Regex.Replace(value ?? "", "\\s", string.Empty, RegexOptions.Compiled));
        }

        /// <summary>
        /// Gets or sets a value indicating whether is login child window open.
        /// </summary>
        public bool IsOpen
        {
            get => _isOpen;
            set => SetProperty(ref _isOpen, value);
        }

        /// <summary>
        /// Gets or sets the user email.
        /// </summary>
        public string Email
        {
            get => _email;
            // As with UserName, every whitespace character is removed and null becomes an empty
            // string, so the value kept is never null.
            set => SetProperty(ref _email, Regex.Replace(value ?? "", "\\s", string.Empty, RegexOptions.Compiled));
        }

        /// <summary>
        /// Gets ok command.
        /// </summary>
        public ICommand OkCommand { get; set; }

        /// <summary>
        /// Gets click email address command.
        /// </summary>
        public ICommand ClickEmailAddressCommand { get; }

        /// <summary>
        /// Gets command.
        /// </summary>
        public ICommand CancelCommand { get; set; }

        /// <summary>
        /// Handles is open property change.
        /// </summary>
        private void OnIsOpen()
        {
            // Clearing all three fields means a reopened window never shows the previous user's
            // input or the previous result message.
            UserName = string.Empty;
            Email = string.Empty;
            Message = string.Empty;
        }

        /// <summary>
        /// Determines whether can ok.
        /// </summary>
        /// <returns>True if ok can be executed.</returns>
        private bool CanOk()
        {
            // The pending flag stops a second reset request from starting while one is still in
            // flight.
            return
                !string.IsNullOrEmpty(UserName) &&
                !string.IsNullOrEmpty(Email) &&
                !_pendingRequest;
        }

        /// <summary>
        /// Handles cancel.
        /// </summary>
        private void OnCancel()
        {
            IsOpen = false;
        }


        /// <summary>
        /// User clicked the contact support email button.
        /// </summary>
        private void OnClickEmailAddress()
        {
            _logService.Kpi("User clicked the contact support email link on Forgot Password screen");
            // Subject and body are escaped so that spaces, the dash and the newlines survive
            // inside the mailto query string.
            var subject = Uri.EscapeDataString("QuabeVia Support Request - Forgot Password");
            var body = Uri.EscapeDataString("Dear Support Team:\n\n\n");
            Process.Start(new ProcessStartInfo($"mailto:helpdesk@support.example?subject={subject}&body={body}"));
        }

        /// <summary>
        /// Handles ok.
        /// </summary>
        private void OnOk()
        {
            // Set before the background task starts and cleared only in the continuation, whatever
            // the outcome.
            _pendingRequest = true;

            Task
                .Factory
                .StartNew(() => _forgotPasswordService.ResetPassword(UserName, Email))
                .ContinueWith(task =>
                {
                    // The continuation runs on the captured synchronization context, normally the
                    // UI thread, so Message and IsOpen can be set here.
                    _pendingRequest = false;

                    // A faulted task has no Result, so this check must come before task.Result is
                    // read.
                    if (task.IsFaulted)
                    {
                        _logService.Error($"Error occured on change password for user {UserName}");
                        Message = "Unable to reset password.";
                        return;
                    }

                    // Any status other than 200 is treated as a failure, and the window stays open
                    // so the message can be shown.
                    if (task.Result.Status != 200)
                    {
                        _logService.Error($"Error occured on change password for user {UserName} with status {task.Result.StatusMsg}");
                        Message = "Unable to reset password.";
                        return;
                    }

                    _logService.Info($"Reset password successful for the user {UserName}.");
                    // Closing the window also clears the fields through OnIsOpen.
                    IsOpen = false;

                }, TaskScheduler.FromCurrentSynchronizationContext());
        }
            
    }
}
