/*
 * Base for search results that act as buttons over an underlying object. Its two commands, the
 * main action and opening the dial pad, take their enabled state from CanExecuteAction and
 * CanExecuteOpenDialPadAction, which derived classes set. Each of those setters refreshes its
 * command only when the value actually changes. Both actions log a usage metric and then close the
 * search through Closable. The footer is built by appending parts, one of which can be a
 * subscriber count fetched in the background.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Models.Groups;
using DrameNix.Common.Controls.Dialog;
using C9Logging.Contracts;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.ExtensionAppearances;
using QuabeVia.Components.RequestInvitation;
using Prism.Commands;

namespace QuabeVia.Components.GlobalSearch.SearchResults
{
    public abstract class GlobalSearchButtonItem<T> : GlobalSearchItemBase<T>, IGlobalSearchButtonItem where T : class
    {
        private readonly ILoginDataManager _loginDataManager;
        private bool _canExecuteAction;
        /// <summary>
        /// Footer and header start empty rather than null, so the emptiness checks that come before
        /// appending a separator work from the first append.
        /// </summary>
        private string _footer = string.Empty;
        private string _header = string.Empty;
        private readonly ILogService _logService;
        private string _toolTip;
        private bool _canExecuteOpenDialPadAction;
        private bool _showExecuteOpenDialPadAction;

        public abstract string ActionButtonText { get; }
        public string ViewOnDirectoryText { get; protected set; } = "View";
        public string OpenDialPadText { get; protected set; } = "Open";
        public IClosable Closable { get; }

        protected GlobalSearchButtonItem(T underlying, ILoginDataManager loginDataManager, IClosable closable, ILogService logService
        ) : base(underlying)
        {
            Closable = closable;
            _logService = logService;
            _loginDataManager = loginDataManager;

            // The can-execute lambdas read the properties each time they are queried, so the
            // commands follow later changes once RaiseCanExecuteChanged is called.
            ExecuteActionCommand = new DelegateCommand(ExecuteAction, () => CanExecuteAction);
            OpenDialPadCommand = new DelegateCommand(ExecuteOpenDialPadAction, () => CanExecuteOpenDialPadAction);
        }

        /// <summary>
        /// Appends with a " | " separator: an empty footer plus "Sales" gives "Sales", and a second
        /// call with "Support" gives "Sales | Support".
        /// </summary>
        protected void UpdateFooterForFarendGroupName(string farendGroupName)
        {
            if (!string.IsNullOrEmpty(Footer))
            {
                Footer += " | ";
            }

            Footer += farendGroupName;
        }

        protected void UpdateFooterForSubscriberInformation(string id, IInvitationService invitationService, CancellationTokenSource cancellationTokenSource)
        {
            // Do not update the subscriber info when it is from logged in with cache
            if (_loginDataManager.LoggedInWithCachedData)
            {
                return;
            }
            // The count is appended in a continuation once the request finishes; passing the token
            // also keeps the continuation from running if cancellation comes first.
            invitationService.GetButtonInformationAsync(id, cancellationTokenSource).ContinueWith(t =>
            {
                // Cancellation or a non-success status leaves the footer untouched.
                if (!t.IsCompleted || cancellationTokenSource.IsCancellationRequested || !t.Result.IsSuccessStatusCode)
                {
                    return;
                }

                if (!string.IsNullOrEmpty(Footer))
                {
                    Footer += " | ";
                }

                // Example: a footer of "Sales" with 3 entries gives "Sales | 3 Subscribers";
                // exactly 1 entry gives "1 Subscriber", and 0 gives "0 Subscribers".
                var count = t.Result.Data.Count();
                Footer += $"{count} Subscriber" + (count == 1 ? string.Empty : "s");
            }, cancellationTokenSource.Token);
        }

        protected virtual void ExecuteAction()
        {
            // Cases are tested in order, so an underlying object that matches several interfaces
            // is logged under the first one that matches.
            switch (Underlying)
            {
                case IAppearanceExtension<IAppearance> _:
                    _logService.Kpi("Add extension appearance called from Global Search");
                    break;
                case ISpeedDialViewModel speedDial:
                    _logService.Kpi($"Speed Dial for {speedDial.CallType.ToStringExt()} called from Global Search");
                    break;
                case IConnectionViewModel connection:
                    _logService.Kpi($"Add {connection.CallType.ToStringExt()} button from Global Search");
                    break;
                default:
                    _logService.Kpi($"{Underlying.GetType().Name} button called from Global Search");
                    break;
            }

            // Closing is skipped when no closable was given; an override that does not call this
            // base method neither logs nor closes.
            Closable?.CloseCommand.Execute(CloseSource.ClickOnRedirectOption);
        }

        protected virtual void ExecuteOpenDialPadAction()
        {
            _logService.Kpi($"Open DialPad called from Global Search for {Underlying.GetType().Name}");
            Closable?.CloseCommand.Execute(CloseSource.ClickOnRedirectOption);
        }

        public string Header
        {
            get { return _header; }
            protected set { SetProperty(ref _header, value); }
        }

        public string Footer
        {
            get { return _footer; }
            protected set { SetProperty(ref _footer, value); }
        }

        public ICommand ExecuteActionCommand { get; }

        public ICommand OpenDialPadCommand { get; }

        public bool CanExecuteAction
        {
            get { return _canExecuteAction; }
            protected set
            {
                if (SetProperty(ref _canExecuteAction, value))
                {
                    (ExecuteActionCommand as DelegateCommand)?.RaiseCanExecuteChanged();
                }
            }
        }

        public bool CanExecuteOpenDialPadAction
        {
            get
            {
                return _canExecuteOpenDialPadAction;
            }
            protected set
            {
                if (SetProperty(ref _canExecuteOpenDialPadAction, value))
                {
                    (OpenDialPadCommand as DelegateCommand)?.RaiseCanExecuteChanged();
                }
            }
        }

        public bool ShowExecuteOpenDialPadAction
        {
            get
            {
                return _showExecuteOpenDialPadAction;
            }
            protected set
            {
                // Only raises a change notification; it has no effect on whether the dial-pad
                // command can run.
                SetProperty(ref _showExecuteOpenDialPadAction, value);
            }
        }

        /// <summary>
        /// These auto-properties raise no change notification, so their values must be set before
        /// the view reads them.
        /// </summary>
        public bool ShouldDisplayActionButton { get; protected set; }
        public bool AppearOffLine { get; protected set; }
        public string C9Ref { get; protected set; }
        public string ToolTip
        {
            get { return _toolTip; }
            protected set { SetProperty(ref _toolTip, value); }
        }
    }
}
