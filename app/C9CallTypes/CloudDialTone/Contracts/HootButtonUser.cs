/*
 * Defines a hoot button user whose active flag is kept apart from the base ButtonUser flag.
 */
namespace C9CallTypes.CloudDialTone.Contracts
{
    using Prism.Mvvm;

    public class HootButtonUser : ButtonUser
    {
        private bool _isActive;

        public HootButtonUser(bool isActive, string name, bool isBeepTone, bool isGlobalMuteActivated = false, bool isDnd = false)
            : base(name, isActive, isBeepTone, isGlobalMuteActivated, isDnd)
        {
            _isActive = isActive;
        }

        /// <summary>
        /// Hides the base IsActive property with new. The constructor sets both flags to the same
        /// value, but later writes through a HootButtonUser reference change only this field. Code
        /// that reads the object as a ButtonUser still sees the base value.
        /// </summary>
        public new bool IsActive
        {
            get => _isActive;
            set => SetProperty(ref _isActive, value);
        }
    }
}
