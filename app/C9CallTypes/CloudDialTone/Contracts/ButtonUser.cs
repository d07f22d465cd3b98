/*
 * Represents one user shown on a button, as a bindable view state with a name, an active flag and
 * four audio or status flags. Each setter goes through Prism's SetProperty, which raises
 * PropertyChanged only when the new value differs from the stored one.
 */
namespace C9CallTypes.CloudDialTone.Contracts
{
    using Prism.Mvvm;

    public class ButtonUser : BindableBase
    {
        private string _name;

        private bool _isWarningTone;

        private bool _isGlobalMuteActivated;

        private bool _isDnd;

        private bool _isActive;

        private bool _isIcmMuteEnabled;

        /// <summary>
        /// The third argument, isBeepTone, is stored as IsWarningTone. The last three flags are
        /// optional and default to false. All values are assigned through the properties rather
        /// than the fields.
        /// </summary>
        public ButtonUser(string name, bool isActive, bool isBeepTone, bool isGlobalMuteActivated = false, bool isDnd = false, bool isIcmMuteEnabled = false)
        {
            Name = name;
            IsActive = isActive;
            IsWarningTone = isBeepTone;
            IsGlobalMuteActivated = isGlobalMuteActivated;
            IsDnd = isDnd;
            IsIcmMuteEnabled = isIcmMuteEnabled;
        }

        public bool IsIcmMuteEnabled
        {
            get => _isIcmMuteEnabled;
            set => SetProperty(ref _isIcmMuteEnabled, value);
        }

        public bool IsActive
        {
            get => _isActive;
            set => SetProperty(ref _isActive, value);
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public bool IsWarningTone
        {
            get => _isWarningTone;
            set => SetProperty(ref _isWarningTone, value);
        }

        public bool IsGlobalMuteActivated
        {
            get => _isGlobalMuteActivated;
            set => SetProperty(ref _isGlobalMuteActivated, value);
        }

        public bool IsDnd
        {
            get => _isDnd;
            set => SetProperty(ref _isDnd, value);
        }
    }
}
