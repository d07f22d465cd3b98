/*
 * View model for the function-key settings page and the default focus volume. OnLoaded reloads the
 * volume from the cached audio settings and, when the function-key service returns a different key
 * list instance, rebuilds one grouped view of that list for each of the three combo boxes. A
 * selection change reaches a command, then SelectionChanged, then UpdateFunctionKey, which saves
 * all three keys through the service and reads them back. The Saved status moves to None when work
 * starts and to Saved or Failed when it ends, and CanSave is false while a key save is running.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DrameNix.Common.DialPadState;
using QuabeVia.Components.Authentication.LoginServices;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Controls.Notification;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.FunctionKeys;
using DrameNix.Contracts;
using QuabeVia.Components.DialBoard;
using Prism.Commands;
using Prism.Ioc;
using C9Logging.Contracts;

namespace QuabeVia.Components.Settings.FunctionKeys
{
    public class FunctionKeySettingsViewModel : DirtySelectableViewModelBase, IFunctionKeySettingsViewModel
    {
        private readonly ILogService _logService;
        private readonly IFunctionKeyService _functionKeyService;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;

        private ListCollectionView _mappedFunctionKeysL;
        private ListCollectionView _mappedFunctionKeysM;
        private ListCollectionView _mappedFunctionKeysR;
        private IFunctionKeyHandler _leftFunctionKey;
        private IFunctionKeyHandler _middleFunctionKey;
        private IFunctionKeyHandler _rightFunctionKey;
        private bool _canSave;
        private bool _cloudHubOn;
        private List<IFunctionKeyHandler> _lastCachedKeys;
        private int _defaultFocusVolume;

        /// <summary>
        /// The log, function-key and settings-cache services are resolved at once; the login data
        /// manager and button store are resolved on first use through Lazy.
        /// </summary>
        public FunctionKeySettingsViewModel(IContainerProvider containerProvider)
        {
            LoginDataManager = new Lazy<ILoginDataManager>(containerProvider.Resolve<ILoginDataManager>);
            ButtonStore = new Lazy<IButtonStore>(containerProvider.Resolve<IButtonStore>);
            _logService = containerProvider.Resolve<ILogService>();
            _functionKeyService = containerProvider.Resolve<IFunctionKeyService>();
            _applicationSettingsCacheService = containerProvider.Resolve<IApplicationSettingsCacheService>();
            LeftKeySelectionCommand = new DelegateCommand<SelectionChangedEventArgs>(LeftKeySelectionChanged);
            MiddleKeySelectionCommand = new DelegateCommand<SelectionChangedEventArgs>(MiddleKeySelectionChanged);
            RightKeySelectionCommand = new DelegateCommand<SelectionChangedEventArgs>(RightKeySelectionChanged);
        }
        
        public Lazy<ILoginDataManager> LoginDataManager { get; }
        public Lazy<IButtonStore> ButtonStore { get; }

        /// <summary>
        /// Recomputed on every get from the button store, so the slider is disabled while focus
        /// mode is on.
        /// </summary>
        public bool IsSliderEnabled => !ButtonStore.Value.FocusMode;
        public int DefaultFocusVolume
        {
            get => _defaultFocusVolume;
            set
            {
                // SetProperty returns false for an unchanged value, so setting the same volume
                // again skips the save and leaves Saved alone.
                if (SetProperty(ref _defaultFocusVolume, value))
                {
                    Saved = SaveStatus.None;
                    // The button store hears about the new volume only after the settings save
                    // reports success.
                    if (PersistDefaultFocusVolume(value))
                    {
                        _logService.Info($"Default Focus Volume set to {value}");
                        ButtonStore.Value.DefaultFocusVolumeChanged(value);
                        Saved = SaveStatus.Saved;
                    }
                    else
                        Saved = SaveStatus.Failed;
                }
            }
        }

        /// <summary>
        /// The cached audio settings keep the new value even when Save returns false; only the
        /// returned flag reports the failure.
        /// </summary>
        private bool PersistDefaultFocusVolume(int value)
        {
            _applicationSettingsCacheService.AudioSettings.DefaultFocusVolume = value;
            return _applicationSettingsCacheService.Save();
        }

        #region Function Key Management
        
        /// <summary>
        /// Uses the first added and first removed item; if either list is empty, the indexing
        /// throws, the catch returns, and nothing is saved.
        /// </summary>
        private async Task SelectionChanged(SelectionChangedEventArgs obj, FunctionKeyPositionEnum target)
        {
            IFunctionKeyHandler addedItem;
            IFunctionKeyHandler removedItem;
            try
            {
                addedItem = obj.AddedItems[0] as IFunctionKeyHandler;
                removedItem = obj.RemovedItems[0] as IFunctionKeyHandler;
            }
            catch
            {
                return;
            }
            // CanSave stays false until the save awaited on the next line completes.
            CanSave = false;
            await UpdateFunctionKey(removedItem, addedItem, target);
            CanSave = true;
        }
        public System.Windows.Input.ICommand LeftKeySelectionCommand { get; }
        public System.Windows.Input.ICommand MiddleKeySelectionCommand { get; }
        public System.Windows.Input.ICommand RightKeySelectionCommand { get; }

        #endregion
        
        public bool CanSave 
        { 
            get => _canSave; 
            set => SetProperty(ref _canSave, value); 
        }
        
        public ListCollectionView MappedFunctionKeysL 
        { 
            get => _mappedFunctionKeysL; 
            set => SetProperty(ref _mappedFunctionKeysL, value, "MappedFunctionKeysL"); 
        }
        public ListCollectionView MappedFunctionKeysM 
        { 
            get => _mappedFunctionKeysM; 
            set => SetProperty(ref _mappedFunctionKeysM, value, "MappedFunctionKeysM");
        }
        public ListCollectionView MappedFunctionKeysR 
        { 
            get => _mappedFunctionKeysR; 
            set => SetProperty(ref _mappedFunctionKeysR, value, "MappedFunctionKeysR");
        }
        public IFunctionKeyHandler LeftFunctionKey 
        { 
            get => _leftFunctionKey; 
            set => SetProperty(ref _leftFunctionKey, value, "LeftFunctionKey");
        }
        public IFunctionKeyHandler MiddleFunctionKey 
        { 
            get => _middleFunctionKey; 
            set => SetProperty(ref _middleFunctionKey, value, "MiddleFunctionKey");
        }
        public IFunctionKeyHandler RightFunctionKey 
        { 
            get => _rightFunctionKey; 
            set => SetProperty(ref _rightFunctionKey, value, "RightFunctionKey");
        }
        
        /// <summary>
        /// Assigning the volume runs the setter, so a cached value that differs from the field is
        /// saved back; the next line then clears the status that this produced.
        /// </summary>
        public override void OnLoaded()
        {
            DefaultFocusVolume = _applicationSettingsCacheService.AudioSettings.DefaultFocusVolume;
            Saved = SaveStatus.None;
            CanSave = false;
            // Views are rebuilt only when the service returns a different list instance; the same
            // instance keeps the current views and their selections.
            if (!ReferenceEquals(_lastCachedKeys, _functionKeyService.AllFunctionKeys))
            {
                _lastCachedKeys = _functionKeyService.AllFunctionKeys;
                
                // Three separate views over one list give each combo box its own current item
                // while all of them share the same entries.
                MappedFunctionKeysL = new ListCollectionView(_lastCachedKeys);
                MappedFunctionKeysM = new ListCollectionView(_lastCachedKeys);
                MappedFunctionKeysR = new ListCollectionView(_lastCachedKeys);
                // Entries are grouped by their Category property, so each drop-down lists keys
                // under category headers.
                MappedFunctionKeysL.GroupDescriptions.Add(new PropertyGroupDescription("Category"));
                MappedFunctionKeysM.GroupDescriptions.Add(new PropertyGroupDescription("Category"));
                MappedFunctionKeysR.GroupDescriptions.Add(new PropertyGroupDescription("Category"));

                LeftFunctionKey = _functionKeyService.LeftFunctionKey;
                MiddleFunctionKey = _functionKeyService.MiddleFunctionKey;
                RightFunctionKey = _functionKeyService.RightFunctionKey;
            }
            // Set to true whether or not the views were rebuilt.
            CanSave = true;
        }
        
        public bool CloudHubOn
        {
            get => _cloudHubOn;
            set => SetProperty(ref _cloudHubOn, value);
        }

        private async Task UpdateFunctionKey(IFunctionKeyHandler previousValue, IFunctionKeyHandler nextValue, FunctionKeyPositionEnum target)
        {
            // Picking the item that was already selected, or a null item, changes nothing and
            // leaves Saved as it was.
            if (ReferenceEquals(previousValue, nextValue) || nextValue == null) return;
            Saved = SaveStatus.None;
            bool success = false;
            // Starts from the service's three current keys and replaces only the target; for
            // example, with left A, middle B and right C, choosing D for Middle saves A, D, C.
            var left = _functionKeyService.LeftFunctionKey;
            var middle = _functionKeyService.MiddleFunctionKey;
            var right = _functionKeyService.RightFunctionKey;

            switch (target)
            {
                case FunctionKeyPositionEnum.Left:
                    left = nextValue;
                    break;
                case FunctionKeyPositionEnum.Middle:
                    middle = nextValue;
                    break;
                case FunctionKeyPositionEnum.Right:
                    right = nextValue;
                    break;
            }
            try
            {
                success = await _functionKeyService.SaveFunctionKeysAsync(left, middle, right);
                // Logged whenever the await completes without throwing, even when it returns
                // false.
                _logService.Kpi($"User provisioned {nextValue.Label} Key.");
            }
            catch (Exception)
            {
                _logService.Error("Failure saving CloudHub FunctionKeys");
            }
            // The keys are read back from the service in every case, so after a failed save the
            // combo boxes show whatever the service still holds.
            LeftFunctionKey = _functionKeyService.LeftFunctionKey;
            MiddleFunctionKey = _functionKeyService.MiddleFunctionKey;
            RightFunctionKey = _functionKeyService.RightFunctionKey;
            // A thrown exception leaves success false, so it is reported as Failed.
            Saved = success ? SaveStatus.Saved : SaveStatus.Failed;
        }

        #region SelectionChanged
        /// <summary>
        /// Each position's command handler only forwards its event arguments along with a fixed
        /// position to the shared SelectionChanged logic.
        /// </summary>
        private async void LeftKeySelectionChanged(SelectionChangedEventArgs e)
        {
            await SelectionChanged(e, FunctionKeyPositionEnum.Left);
        }

        private async void MiddleKeySelectionChanged(SelectionChangedEventArgs e)
        {
            await SelectionChanged(e, FunctionKeyPositionEnum.Middle);
        }

        private async void RightKeySelectionChanged(SelectionChangedEventArgs e)
        {
            await SelectionChanged(e, FunctionKeyPositionEnum.Right);
        }
        #endregion
    }
}
