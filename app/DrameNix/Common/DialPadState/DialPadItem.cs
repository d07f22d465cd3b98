/*
 * Bindable base for dial-pad buttons that raises change notifications for UI-bound state such as
 * the label, latching, float permissions and audio device. A click goes through InvokeCommand to
 * the click-mode service, which chooses the behaviour for the current mode. The default behaviour
 * calls back into InvokeAction, which subclasses must set. Latching toggles go to the subclass
 * through ToggleIsLatchingCommand.
 */
using MineTra.Contracts;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.UIClickMode;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using SocketObject = MineTra.Contracts.Gateway.Models.SocketObject;


namespace DrameNix.Common.DialPadState
{
    public  abstract class DialPadItem : BindableBase, IDialPadItem
    {
        private bool _notified;
        
        public bool Notified
        {
            get => _notified;
            set
            {
                // Only a change to true starts the timer, and a continuation clears the flag after
                // 3000 ms, so it works as a short highlight. Setting true while the flag is
                // already true does not restart the timer.
                if (SetProperty(ref _notified, value) && value)
                {
                    Task.Delay(TimeSpan.FromMilliseconds(3000)).ContinueWith(_ =>
                    {
                        Notified = false;
                    });
                }
            }
        }
        
        private LeftRightSearchActions _currentLRSearchAction;

        public LeftRightSearchActions CurrentLRSearchAction
        {
            get => _currentLRSearchAction;
            set => SetProperty(ref _currentLRSearchAction, value);
        }

        public abstract string C9RefNum { get; }
        public abstract CallType CallType { get; }
        
        public virtual bool CanSearchResultToggle { get; } = false;

        private bool _allowFloat;

        public virtual bool AllowFloat
        {
            get => _allowFloat;
            set => SetProperty(ref _allowFloat, value);
        }
        private bool _allowRemoteActiveFloat;

        public virtual bool AllowRemoteActiveFloat
        {
            get => _allowRemoteActiveFloat;
            set => SetProperty(ref _allowRemoteActiveFloat, value);
        }

        public abstract int SortPriority { get; }

        /// <summary>
        /// Subclasses must assign this before InvokeCommand runs, because the base class never sets
        /// it.
        /// </summary>
        protected UIClickMode.IUIClickModeService UIClickModeService;
        protected bool _isLatching;

        protected abstract Task ToggleIsLatching();

        public virtual bool IsLatching
        {
            get => _isLatching;
            set => SetProperty(ref _isLatching, value);
        }

        public ICommand ToggleIsLatchingCommand { get; set; }

        private AudioDeviceTarget _audioDeviceType;

        public virtual AudioDeviceTarget AudioDeviceType
        {
            get => _audioDeviceType;
            set => SetProperty(ref _audioDeviceType, value);
        }

        protected DialPadItem()
        {
            // The async lambda becomes an async void delegate, so the command returns at the first
            // await inside ToggleIsLatching.
            ToggleIsLatchingCommand = new DelegateCommand(
                async () => await ToggleIsLatching()
            );
            
        }

        /// <summary>
        /// Each read of the property builds a new command, which passes this item and the parameter
        /// to the click-mode service.
        /// </summary>
        public ICommand InvokeCommand => new DelegateCommand<object>(
            o => UIClickModeService.Invoke(this, o)
        );

        /// <summary>
        /// Click modes that fall back to default behaviour call this. It stays null unless a
        /// subclass sets it.
        /// </summary>
        public Action<object> InvokeAction { get; protected set; }

        /// <summary>
        /// Calls InvokeAction directly and bypasses the click-mode service.
        /// </summary>
        public virtual ICommand ReleaseCommand
            => new DelegateCommand<object>(o => InvokeAction(o));
        
        /// <summary>
        /// Returns an empty suffix by default; subclasses can return one to change the wave file
        /// key.
        /// </summary>
        public virtual string GetWaveFileKeyPostFix()
        {
            return "";
        }

        private string _buttonLabel;
        /// <summary>
        /// ButtonContentString is a plain auto-property and raises no change notification, unlike
        /// ButtonLabel.
        /// </summary>
        public virtual string ButtonContentString { get; set; }

        public virtual string ButtonLabel
        {
            get => _buttonLabel;
            set => SetProperty(ref _buttonLabel, value);
        }

        
        /// <summary>
        /// Returns ButtonLabel's value but raises no change notification of its own.
        /// </summary>
        public string ResultHeader => ButtonLabel;

        public bool IsSelectable => true;
        
        
        public virtual bool IsPending => false;

        public SocketObject LastReceivedSo { get; set; }

        /// <summary>
        /// Standard dispose pattern: subclasses override Dispose(bool) to release their resources,
        /// and the base class has nothing to free.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
          
        }
    }
}
