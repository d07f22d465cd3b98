/*
 * Checks a new password, typed twice, against a set of rules and submits it through
 * IChangePasswordService. A failure event shows the service's message. A completion event
 * optionally stores the new password and then moves to the neighbor prompt, touch setup or the
 * main view. Each rule property reads NewPassword on every access. CanDone raises a change for all
 * properties, so the rule indicators refresh whenever the command re-evaluates.
 */
using System;
using System.Linq;
using System.Security;
using System.Windows.Input;
using DrameNix.Common;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Extensions;
using DrameNix.Common.Wpf.Command;
using QuabeVia.Components.Neighbor;
using C9Theme;
using Prism.Events;
using Prism.Regions;

namespace QuabeVia.Components.Authentication
{
    public class ChangePasswordViewModel : Prism.Mvvm.BindableBase, IChangePasswordViewModel
    {
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private readonly IChangePasswordService _changePasswordService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IDynamicNeighborService _dynamicNeighborService;
        private readonly IApplicationSizeService _applicationSizeService;
        private readonly IDispatcher _dispatcher;
        private readonly IEventAggregator _eventAggregator;
        private readonly IRegionManager _regionManager;
        private SecureString _newPassword;
        private SecureString _reenterPassword;
        private string _statusUpdate;

        public ChangePasswordViewModel(IApplicationSettingsCacheService applicationSettingsCacheService, IEventAggregator eventAggregator,
            IRegionManager regionManager, IChangePasswordService changePasswordService,
            IUserInfoCacheService userInfoCacheService, IDispatcherProvider dispatcherProvider, IDynamicNeighborService dynamicNeighborService,
            IApplicationSizeService applicationSizeService)
        {
            _applicationSettingsCacheService = applicationSettingsCacheService;
            _eventAggregator = eventAggregator;
            _regionManager = regionManager;
            _changePasswordService = changePasswordService;
            _userInfoCacheService = userInfoCacheService;
            _dynamicNeighborService = dynamicNeighborService;
            _applicationSizeService = applicationSizeService;

            // The service reports its result through these events, not through a return value from
            // Change.
            _changePasswordService.Completed += OnChangePasswordCompleted;
            _changePasswordService.Failed += OnChangePasswordFailed;
            DoneCommand = new RelayCommand(OnDone, CanDone);

            // Empty password to prevent NullReferenceExceptions
            NewPassword = ReenterPassword = new SecureString();

            // Both event handlers route UI-bound updates and navigation through this dispatcher.
            _dispatcher = dispatcherProvider.Dispatcher;
        }

        /// <summary>
        /// Gives the same result as CanDone but raises no change notifications.
        /// </summary>
        public bool DoubleTestMatch
        {
            get { return CompleteTest(); }
        }

        public ICommand DoneCommand { get; set; }

        public string StatusUpdate
        {
            get { return _statusUpdate; }
            set
            {
                SetProperty(ref _statusUpdate, value);
            }
        }

        public SecureString NewPassword
        {
            get { return _newPassword; }
            set
            {
                SetProperty(ref _newPassword, value);
            }
        }

        public SecureString ReenterPassword
        {
            get { return _reenterPassword; }
            set
            {
                SetProperty(ref _reenterPassword, value);
            }
        }


        /// <summary>
        /// The null-conditional makes a null or empty password return false. For example, "9abc"
        /// returns false and "a9bc" returns true.
        /// </summary>
        public bool StartsWithCharacter
        {
            get
            {
                return NewPassword?.Length > 0 && char.IsLetter(NewPassword.ConvertToUnsecureString()[0]);
            }
        }
        public bool AtLeastFifteenCharacters
        {
            get
            {
                return NewPassword.Length >= 15;
            }
        }
        public bool LeastOneUpper
        {
            get
            {
                return NewPassword.ConvertToUnsecureString().Any(char.IsUpper);
            }
        }
        public bool LeastOneLower
        {
            get
            {
                return NewPassword.ConvertToUnsecureString().Any(char.IsLower);
            }
        }
        public bool LeastOneNumber
        {
            get
            {
                return NewPassword.ConvertToUnsecureString().Any(char.IsDigit);
            }

        }

        /// <summary>
        /// The only character rejected is '^', and an empty password also fails. "Abc!" passes, but
        /// "Ab^c" fails.
        /// </summary>
        public bool NoSpecialCharacter
        {
            get
            {

                return !NewPassword.ConvertToUnsecureString().Contains("^") &&
                       NewPassword.ConvertToUnsecureString().Any();
            }
        }

        void OnChangePasswordFailed(string message)
        {
            _dispatcher.Invoke(() =>
            {
                StatusUpdate = message;
            });
        }

        private void OnChangePasswordCompleted()
        {
            // The stored password is saved synchronously, on the calling thread, before the
            // dispatcher work runs.
            if (_applicationSettingsCacheService.LoginSettings.RememberPassword)
            {
                _applicationSettingsCacheService.LoginSettings.Password = NewPassword;
                _applicationSettingsCacheService.Save();
            }

            _dispatcher.Invoke(() =>
            {
                // The neighbor prompt is shown only when at least one dynamic neighbor is enabled
                // and prompts are not suppressed. The return skips the touch and main-view steps,
                // which ChangeNeighborSetting's submit then performs.
                if (_dynamicNeighborService.DynamicNeighbors.Any())
                {
                    if (_dynamicNeighborService.DynamicNeighbors.Any(d => d.IsEnabled) &&
                        !_applicationSettingsCacheService.SuppressChangeNeighborSetting)
                    {
                        _regionManager.RequestNavigate(RegionName.MainRegion,
                            new Uri("ChangeNeighborSetting", UriKind.Relative));
                        return;
                    }
                }
                if (!_applicationSettingsCacheService.WindowSettings.TouchEnabled.HasValue)
                {
                    _regionManager.RequestNavigate(RegionName.MainRegion, new Uri("SetTouchSettingView", UriKind.Relative));
                }
                else
                {
                    _applicationSizeService.TouchModeEnabled = _applicationSettingsCacheService.WindowSettings.TouchEnabled.Value;
                    _regionManager.RequestNavigate(RegionName.MainRegion, new Uri("MainView", UriKind.Relative));
                    _eventAggregator.GetEvent<DrameNix.Common.Events.LoginCompleted>().Publish(_userInfoCacheService.Value);
                }
            });
        }

        private bool CanDone()
        {
            // In WPF bindings, an empty property name marks every property as changed, so all rule
            // indicators update on each CanExecute query.
            RaisePropertyChanged("");
            return CompleteTest();
        }

        /// <summary>
        /// Both entries must be non-empty and identical, and every rule must hold.
        /// "Abcdefghijklmn1" typed twice passes. Dropping the digit fails LeastOneNumber.
        /// </summary>
        private bool CompleteTest()
        {
            return (NewPassword?.Length > 0 && ReenterPassword?.Length > 0 &&
                   NewPassword.ConvertToUnsecureString().Equals(ReenterPassword.ConvertToUnsecureString()) &&
                   AtLeastFifteenCharacters && StartsWithCharacter && LeastOneUpper && LeastOneLower && LeastOneNumber && NoSpecialCharacter);
        }

        /// <summary>
        /// The cached current password is passed as the old password. The result arrives later
        /// through Completed or Failed.
        /// </summary>
        private void OnDone()
        {
            _changePasswordService.Change(_userInfoCacheService.Value.UserName, _userInfoCacheService.Value.Password,
                NewPassword);
        }
    }
}
