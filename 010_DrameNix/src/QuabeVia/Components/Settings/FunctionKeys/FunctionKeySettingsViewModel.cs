/*
 * Backs the settings page that picks which function-key handler sits in the left, middle and right
 * positions, and the default focus volume. The constructor resolves services through the service
 * locator. OnLoaded refreshes the volume and, only when the service hands out a new key list,
 * rebuilds three grouped views over it. Each position's selection command goes through
 * SelectionChanged into UpdateFunctionKey, which saves all three positions together and then reads
 * them back from the service. CanSave is false while a load or save runs, and Saved reports the
 * last outcome.
 */
using C9Logging.Contracts;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.RoleAccess;
using DrameNix.Common.Controls.Notification;
using DrameNix.Common.DatapointKPIs;
using DrameNix.Common.DialPadState;
using DrameNix.Common.FunctionKeys;
using DrameNix.Common.Wpf.Components;
using DrameNix.Common.Wpf.Components.TabbedContent;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.OnlineState;
using CommonServiceLocator;
using Prism.Commands;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace QuabeVia.Components.Settings.FunctionKeys
{
    public class FunctionKeySettingsViewModel : DirtySelectableViewModelBase, IFunctionKeySettingsViewModel
    {
        public Lazy<ILoginDataManager> LoginDataManager { get; }
        public Lazy<IButtonStore> ButtonStore { get; }
        /// <summary>
        /// Reading this resolves the button store on first use. The slider is disabled while the
        /// store is in focus mode.
        /// </summary>
        public bool IsSliderEnabled => !ButtonStore.Value.FocusMode;

        private readonly Lazy<ICloseableMainView> _mainViewModel;
        private readonly ILogService _logService;
        private readonly IFunctionKeyService _functionKeyService;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;

        public FunctionKeySettingsViewModel()
        {
            // These three are resolved lazily on first use. The remaining services are resolved
            // right away.
            LoginDataManager = new Lazy<ILoginDataManager>(ServiceLocator.Current.GetInstance<ILoginDataManager>);
            ButtonStore = new Lazy<IButtonStore>(ServiceLocator.Current.GetInstance<IButtonStore>);
            _mainViewModel = new Lazy<ICloseableMainView>(ServiceLocator.Current.GetInstance<ICloseableMainView>);
            _logService = ServiceLocator.Current.GetInstance<ILogService>();
            _functionKeyService = ServiceLocator.Current.GetInstance<IFunctionKeyService>();
            _applicationSettingsCacheService = ServiceLocator.Current.GetInstance<IApplicationSettingsCacheService>();
            LeftKeySelectionCommand = new DelegateCommand<SelectionChangedEventArgs>(OnLeftKeySelectionChanged);
            MiddleKeySelectionCommand = new DelegateCommand<SelectionChangedEventArgs>(OnMiddleKeySelectionChanged);
            RightKeySelectionCommand = new DelegateCommand<SelectionChangedEventArgs>(OnRightKeySelectionChanged);
        }

        /// <summary>
        /// There are three separate views over the same list, so each selector keeps its own
        /// current item while showing the same keys.
        /// </summary>
        private ListCollectionView _mappedFunctionKeysL;
        public ListCollectionView MappedFunctionKeysL { get { return _mappedFunctionKeysL; } set { SetProperty(ref _mappedFunctionKeysL, value); } }

        private ListCollectionView _mappedFunctionKeysM;
        public ListCollectionView MappedFunctionKeysM { get { return _mappedFunctionKeysM; } set { SetProperty(ref _mappedFunctionKeysM, value); } }

        private ListCollectionView _mappedFunctionKeysR;
        public ListCollectionView MappedFunctionKeysR { get { return _mappedFunctionKeysR; } set { SetProperty(ref _mappedFunctionKeysR, value); } }

        private IFunctionKeyHandler _leftFunctionKey;
        public IFunctionKeyHandler LeftFunctionKey { get { return _leftFunctionKey; } set { SetProperty(ref _leftFunctionKey, value); } }

        private IFunctionKeyHandler _middleFunctionKey;
        public IFunctionKeyHandler MiddleFunctionKey { get { return _middleFunctionKey; } set { SetProperty(ref _middleFunctionKey, value); } }

        private IFunctionKeyHandler _rightFunctionKey;
        public IFunctionKeyHandler RightFunctionKey { get { return _rightFunctionKey; } set { SetProperty(ref _rightFunctionKey, value); } }

        private bool _canSave;
        public bool CanSave { get { return _canSave; } set { SetProperty(ref _canSave, value); } }

        private bool _cloudHubOn;
        public bool CloudHubOn { get { return _cloudHubOn; } set { SetProperty(ref _cloudHubOn, value); } }

        /// <summary>
        /// This is the list instance the views were last built from. OnLoaded compares it by
        /// reference.
        /// </summary>
        private List<IFunctionKeyHandler> _lastCachedKeys;

        private int _defaultFocusVolume;
        public int DefaultFocusVolume
        {
            get { return _defaultFocusVolume; }
            set
            {
                // Persisting happens only on a real change, because SetProperty returns false for
                // the same value.
                if (SetProperty(ref _defaultFocusVolume, value))
                {
                    // Clearing first keeps the previous result from showing while this save runs.
                    Saved = SaveStatus.None;

                    // On success the button store is told about the new volume. On failure the
                    // store is left as it was.
                    if (PersistDefaultFocusVolume(value))
                    {
                        _logService.Info($"Default Focus Volume set to {value}");
                        ButtonStore.Value.DefaultFocusVolumeChanged(value);
                        Saved = SaveStatus.Success;
                    }
                    else
                    {
                        Saved = SaveStatus.Failed;
                    }
                }
            }
        }

        public ICommand CloseViewCommand => _mainViewModel.Value.CloseCommand;

        private bool PersistDefaultFocusVolume(int value)
        {
            _applicationSettingsCacheService.AudioSettings.DefaultFocusVolume = value;
            return _applicationSettingsCacheService.Save();
        }

        public override void OnLoaded()
        {
            // If the stored value differs from the field, this assignment runs the setter, which
            // saves the value it just read. The next line then resets Saved to None so that save
            // is not reported.
            DefaultFocusVolume = _applicationSettingsCacheService.AudioSettings.DefaultFocusVolume;

            Saved = SaveStatus.None;

            CanSave = false;

            // Views are rebuilt only when the service returns a different list instance. If the
            // same instance has changed contents, the existing views are kept and the position
            // keys are not re-read.
            if (!ReferenceEquals(_lastCachedKeys, _functionKeyService.AllFunctionKeys))
            {
                _lastCachedKeys = _functionKeyService.AllFunctionKeys;

                MappedFunctionKeysL = new ListCollectionView(_lastCachedKeys);
                MappedFunctionKeysM = new ListCollectionView(_lastCachedKeys);
                MappedFunctionKeysR = new ListCollectionView(_lastCachedKeys);

                // Each view groups the handlers by their Category property.
                MappedFunctionKeysL.GroupDescriptions.Add(new PropertyGroupDescription("Category"));
                MappedFunctionKeysM.GroupDescriptions.Add(new PropertyGroupDescription("Category"));
                MappedFunctionKeysR.GroupDescriptions.Add(new PropertyGroupDescription("Category"));

                // The current positions are copied from the service after the views exist, so
                // selectors can show them.
                LeftFunctionKey = _functionKeyService.LeftFunctionKey;
                MiddleFunctionKey = _functionKeyService.MiddleFunctionKey;
                RightFunctionKey = _functionKeyService.RightFunctionKey;
            }

            CanSave = true;
        }

        private async Task SelectionChanged(SelectionChangedEventArgs obj, FunctionKeyPositionEnum target)
        {
            IFunctionKeyHandler nextFunctionKey;
            IFunctionKeyHandler previousFunctionKey;

            try
            {
                // Index 0 throws when AddedItems or RemovedItems is empty, for example on a first
                // selection with nothing removed. The catch turns that into a silent return. The
                // `as` cast yields null for items that are not handlers.
                nextFunctionKey = obj.AddedItems[0] as IFunctionKeyHandler;
                previousFunctionKey = obj.RemovedItems[0] as IFunctionKeyHandler;
            }
            catch
            {
                return;
            }

            // CanSave stays false for the whole save, so the view can block further changes until
            // it finishes.
            CanSave = false;
            await UpdateFunctionKey(previousFunctionKey, nextFunctionKey, target);
            CanSave = true;
        }

        public ICommand LeftKeySelectionCommand { get; }

        public ICommand MiddleKeySelectionCommand { get; }

        public ICommand RightKeySelectionCommand { get; }

        private async Task UpdateFunctionKey(IFunctionKeyHandler previousValue, IFunctionKeyHandler nextValue, FunctionKeyPositionEnum target)
        {
            // Nothing is saved when the same handler is reselected or nothing new was picked.
            if (ReferenceEquals(previousValue, nextValue) || nextValue is null)
            {
                return;
            }

            Saved = SaveStatus.None;

            var success = false;

            // The save starts from the service's current three keys and replaces only the target
            // position, so it always sends a full set.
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

                // This log is reached whenever the call does not throw, even when it returns
                // false.
                _logService.Kpi("User provisioned " + nextValue.Label + " Key.");
            }
            catch (Exception)
            {
                // An exception leaves success false, so Saved becomes Failed below.
                _logService.Error("Failure saving CloudHub FunctionKeys");
            }

            // The positions are read back from the service whatever the outcome, so the selectors
            // show what the service holds.
            LeftFunctionKey = _functionKeyService.LeftFunctionKey;
            MiddleFunctionKey = _functionKeyService.MiddleFunctionKey;
            RightFunctionKey = _functionKeyService.RightFunctionKey;

            Saved = success ? SaveStatus.Success : SaveStatus.Failed;
        }

        /// <summary>
        /// These are async void because the commands invoke them directly. Both the argument
        /// extraction and the save have their own catch blocks.
        /// </summary>
        private async void OnLeftKeySelectionChanged(SelectionChangedEventArgs e)
        {
            await SelectionChanged(e, FunctionKeyPositionEnum.Left);
        }

        private async void OnMiddleKeySelectionChanged(SelectionChangedEventArgs e)
        {
            await SelectionChanged(e, FunctionKeyPositionEnum.Middle);
        }

        private async void OnRightKeySelectionChanged(SelectionChangedEventArgs e)
        {
            await SelectionChanged(e, FunctionKeyPositionEnum.Right);
        }
    }
}
