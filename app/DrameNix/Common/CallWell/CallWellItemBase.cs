/*
 * Shared base for bindable call well items. A derived class supplies the identifier, the ready
 * check, the initialisation from a previous item and the release action. This base holds the audio
 * device target, the ready flag and a release command with its tooltip.
 */
namespace DrameNix.Common.CallWell
{
    using C9Logging.Contracts;
    using DialPadState;
    using MineTra.Contracts;
    using Prism.Commands;
    using Prism.Mvvm;
    using System.Windows.Input;

    public abstract class CallWellItemBase : BindableBase, ICallWellItem
    {
        private bool _isReady;
        protected readonly ILogService _logService;

        protected abstract void QuickRelease();

        protected CallWellItemBase(ILogService logService, AudioDeviceTarget device)
        {
            _logService = logService;
            DeviceTarget = device;
            QuickReleaseToolTip = "Release call";
            // The command wraps the derived class's QuickRelease, so executing it runs whatever
            // release logic the concrete item defines; it has no can-execute check, and the
            // tooltip starts as "Release call" until a derived class changes it.
            QuickReleaseCommand = new DelegateCommand(QuickRelease);
        }

        public abstract string ArIdentifier { get; }

        public bool IsReady
        {
            get => _isReady;
            protected set => SetProperty(ref _isReady, value);
        }

        public abstract void Initialise(ICallWellItem previousItem);

        public abstract void UpdateIsReady(IConnectionUnderlying item);

        public ICommand QuickReleaseCommand { get; }

        private string _quickReleaseToolTip;

        public string QuickReleaseToolTip
        {
            get => _quickReleaseToolTip;
            protected set => SetProperty(ref _quickReleaseToolTip, value);
        }

        public AudioDeviceTarget DeviceTarget { get; }
    }
}
