/*
 * Drives the password-change form. The view binds the two SecureString fields and the rule flags,
 * and DoneCommand is enabled only when CompleteTest passes. Pressing Done hands the cached user's
 * credentials and the new password to the change service. The result comes back through the
 * service's Completed or Failed events, and each handler moves onto the dispatcher captured in the
 * constructor. On success the handler may save the new password, then publishes LoginCompleted and
 * navigates to MainView.
 */
using DrameNix.Common;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Events;
using DrameNix.Common.Extensions;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Linq;
using System.Security;
using System.Windows.Input;
using System.Windows.Threading;

namespace QuabeVia.Components.Authentication
{
    public class ChangePasswordViewModel : BindableBase, IChangePasswordViewModel
    {
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private readonly IChangePasswordService _changePasswordService;
        private readonly IUserInfoCacheService _userInfoCacheService;

        private readonly Dispatcher _dispatcher;
        private readonly IEventAggregator _eventAggregator;
        private readonly IRegionManager _regionManager;
        private SecureString _newPassword;
        private SecureString _reenterPassword;
        private string _statusUpdate;

        public ChangePasswordViewModel(IApplicationSettingsCacheService applicationSettingsCacheService,
                                       IEventAggregator eventAggregator,
                                       IRegionManager regionManager,
                                       IChangePasswordService changePasswordService,
                                       IUserInfoCacheService userInfoCacheService)
        {
            _applicationSettingsCacheService = applicationSettingsCacheService;
            _eventAggregator = eventAggregator;
            _regionManager = regionManager;
            _changePasswordService = changePasswordService;
            _userInfoCacheService = userInfoCacheService;

            _changePasswordService.Completed += OnChangePasswordCompleted;
            _changePasswordService.Failed += OnChangePasswordFailed;

            DoneCommand = new RelayCommand(OnDone, CanDone);
            // Both properties start out as one shared empty SecureString, so every length-based
            // rule and CompleteTest read false until new values are assigned.
            NewPassword = ReenterPassword = new SecureString();

            // Captures the constructing thread's dispatcher so the service callbacks can update
            // bound state and navigate on that thread.
            _dispatcher = Dispatcher.CurrentDispatcher;
        }

        public bool DoubleTestMatch => CompleteTest();

        public ICommand DoneCommand { get; set; }

        public string StatusUpdate
        {
            get => _statusUpdate;
            set => SetProperty(ref _statusUpdate, value);
        }

        public SecureString NewPassword
        {
            get => _newPassword;
            set => SetProperty(ref _newPassword, value);
        }

        public SecureString ReenterPassword
        {
            get => _reenterPassword;
            set => SetProperty(ref _reenterPassword, value);
        }

        public bool StartsWithCharacter
        {
            get
            {
                // The null-safe length check runs first, so an empty password yields false instead
                // of reading position 0 of an empty string.
                return NewPassword?.Length > 0 && char.IsLetter(NewPassword.ConvertToUnsecureString()[0]);
            }
        }

        /// <summary>
        /// The comparison is strict: an 8-character password gives false and a 9-character one
        /// gives true.
        /// </summary>
        public bool GreaterThenEightCharacter => NewPassword.Length > 8;

        public bool LeastOneUpper
        {
            get
            {
                return NewPassword.ConvertToUnsecureString()
                                  .Any(char.IsUpper);
            }
        }

        public bool LeastOneLower
        {
            get
            {
                return NewPassword.ConvertToUnsecureString()
                                  .Any(char.IsLower);
            }
        }

        public bool LeastOneNumber
        {
            get
            {
                return NewPassword.ConvertToUnsecureString()
                                  .Any(char.IsDigit);
            }
        }

        public bool NoSpecialCharacter
        {
            get
            {
                // Only the caret is rejected: "Abcdefgh1!" passes and "Abcdefgh^1" fails. An empty
                // password also fails, through the Any check.
                return !NewPassword.ConvertToUnsecureString()
                                   .Contains("^") &&
                       NewPassword.ConvertToUnsecureString()
                                  .Any();
            }
        }

        private void OnChangePasswordFailed(string message)
        {
            _dispatcher.Invoke(new Action(() => { StatusUpdate = message; }));
        }

        private void OnChangePasswordCompleted()
        {
            // The new password is written into the login settings and saved only when
            // remember-password is on, so a stored credential follows the change.
            if (_applicationSettingsCacheService.LoginSettings.RememberPassword)
            {
                _applicationSettingsCacheService.LoginSettings.Password = NewPassword;
                _applicationSettingsCacheService.Save();
            }

            // Invoke blocks the calling thread until the dispatcher thread has published
            // LoginCompleted with the cached user info and requested MainView in the main region.
            _dispatcher.Invoke(new Action(() =>
            {
                _eventAggregator.GetEvent<LoginCompleted>()
                               .Publish(_userInfoCacheService?.Value);
                _regionManager.RequestNavigate(RegionName.MainRegion, new Uri("MainView", UriKind.Relative));
            }));
        }

        private bool CanDone()
        {
            // An empty property name signals that every property changed, so the bound rule flags
            // refresh each time the command's can-execute is queried.
            RaisePropertyChanged("");
            return CompleteTest();
        }

        private bool CompleteTest()
        {
            // Worked example: "Abcdefgh1" in both fields has 9 characters, starts with a letter,
            // and has upper, lower and digit with no caret, so it passes. "abcdefgh1" fails on
            // LeastOneUpper, and mismatched fields fail on Equals.
            if (NewPassword?.Length > 0 && ReenterPassword?.Length > 0 &&
                NewPassword.ConvertToUnsecureString()
                           .Equals(ReenterPassword.ConvertToUnsecureString()) && GreaterThenEightCharacter
                && StartsWithCharacter && LeastOneUpper && LeastOneLower && LeastOneNumber)
                return NoSpecialCharacter;

            return false;
        }

        private void OnDone()
        {
            // Sends the cached user name and current password along with the new one. The outcome
            // arrives later through OnChangePasswordCompleted or OnChangePasswordFailed, not as a
            // return value.
            _changePasswordService.Change(_userInfoCacheService.Value.UserName,
                                          _userInfoCacheService.Value.Password,
                                          NewPassword);
        }
    }
}
