/*
 * Base for global search results that show one action button over an underlying object of type T.
 * Subclasses set Header, Footer, AppearOffLine, ShouldDisplayActionButton and CanExecuteAction in
 * their constructors. ExecuteActionCommand is a Prism DelegateCommand whose can-execute reads
 * CanExecuteAction, and that property's setter raises CanExecuteChanged so bound buttons refresh.
 * Overrides of ExecuteAction do their own work and call this base version, which records a KPI
 * entry chosen by the runtime type of the underlying object and then closes the search. Two
 * helpers append segments to Footer, separated by " | ".
 */
using MineTra.Contracts;
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.Controls.Dialog;
using DrameNix.Contracts;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.ExtensionAppearances;
using QuabeVia.Components.RequestInvitation;
using Prism.Commands;
using System.Linq;
using System.Threading;
using System.Windows.Input;

namespace QuabeVia.Components.GlobalSearch
{
    public abstract class GlobalSearchButtonItem<T> : GlobalSearchItemBase<T>, IGlobalSearchButtonItem where T : class
    {
        private string _footer = string.Empty;
        private string _header = string.Empty;
        private readonly QuabeVia.Components.Authentication.LoginServices.ILoginDataManager _loginDataManager;
        private bool _canExecuteAction;
        private readonly C9Logging.Contracts.ILogService _logService;

        public abstract string ActionButtonText { get; }

        protected GlobalSearchButtonItem(T underlying, QuabeVia.Components.Authentication.LoginServices.ILoginDataManager loginDataManager, DrameNix.Common.Controls.Dialog.IClosable closable, C9Logging.Contracts.ILogService logService)
         : base(underlying)
        {
            this.Closable = closable;
            this._logService = logService;
            this._loginDataManager = loginDataManager;

            // The command is created here, before subclass constructors run, so their
            // CanExecuteAction assignments reach RaiseCanExecuteChanged with the command already
            // in place.
            this.ExecuteActionCommand = new DelegateCommand(this.ExecuteAction, () => this.CanExecuteAction);
        }

        protected void UpdateFooterForFarendGroupName(string farendGroupName)
        {
            // if a footer text has been bound already, it has been related to some page; we need to separate this with " | "
            if (string.IsNullOrEmpty(this.Footer) == false) this.Footer += " | ";

            this.Footer += farendGroupName;
        }

        protected void UpdateFooterForSubscriberInformation(string id, IInvitationService invitationService, CancellationTokenSource cancellationTokenSource)
        {
            // When the login used cached data, no request is made and the footer keeps its current
            // text.
            if (_loginDataManager.LoggedInWithCachedData) return;

            invitationService
              .GetButtonInformationAsync(id, cancellationTokenSource)
              .ContinueWith(t =>
              {
                  if (!t.IsCompleted || cancellationTokenSource.IsCancellationRequested || !t.Result.IsSuccessStatusCode) return;
                  if (!string.IsNullOrEmpty(this.Footer)) this.Footer += " | ";
                  var btnInfo = t.Result.Data;
                  var subscriberCount = btnInfo.Count();
                  // Example: footer "Group A" and two entries in Data give "Group A | 2
                  // Subscribers". One entry gives "1 Subscriber".
                  this.Footer += subscriberCount + " Subscriber" + (subscriberCount == 1 ? string.Empty : "s");
              }, cancellationTokenSource.Token);
        }

        protected virtual void ExecuteAction()
        {
            // Pattern matching picks the KPI message. Speed dial and connection view models get
            // wording that includes their call type; any other type logs its class name.
            switch (Underlying)
            {
                case ISpeedDialViewModel speedDial:
                    _logService.Kpi($"Speed Dial for {speedDial.CallType.ToStringExt()} called from Global Search");
                    break;

                case Community.ConnectionViewModel connection:
                    _logService.Kpi($"Add {connection.CallType.ToStringExt()} button from Global Search");
                    break;

                default:
                    _logService.Kpi($"{Underlying.GetType().Name} button called from Global Search");
                    break;
            }

            // Closing happens after logging. A null Closable skips the close.
            Closable?.CloseCommand.Execute(CloseSource.GlobalSearch);
        }

        public string Header
        {
            get => _header;
            protected set => SetProperty(ref _header, value);
        }

        public string Footer
        {
            get => _footer;
            protected set => SetProperty(ref _footer, value);
        }

        public ICommand ExecuteActionCommand { get; }

        public bool CanExecuteAction
        {
            get => _canExecuteAction;
            protected set
            {
                // SetProperty returns true only when the value actually changes, so the command is
                // notified only on real changes.
                if (SetProperty(ref _canExecuteAction, value))
                {
                    ((DelegateCommand)ExecuteActionCommand)?.RaiseCanExecuteChanged();
                }
            }
        }

        public bool ShouldDisplayActionButton { get; protected set; }
        public bool AppearOffLine { get; protected set; }
        public string C9Ref { get; protected set; }
        public IClosable Closable { get; }
    }
}
