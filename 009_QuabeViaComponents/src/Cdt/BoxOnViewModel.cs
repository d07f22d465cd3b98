/*
 * Drives a dialog that collects a button label and a target page, and reports the result through
 * the TaskCompletionSource passed to Init. Init loads the selectable pages, preselects the first
 * selectable one, sets the label and the device text, and opens the window. Submit completes the
 * task with a BoxOnInfo holding the label, the selected page and the default SipVoice device.
 * Closing the window any other way completes the task with null. Either path clears the source, so
 * this view model calls SetResult on a given source at most once. Label validation goes into an
 * ErrorsContainer whose callback raises ErrorsChanged and makes Submit re-check HasErrors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using Prism.Commands;
using Prism.Mvvm;

namespace QuabeVia.Components.Cdt
{
    public class BoxOnViewModel : BindableBase, IBoxOnViewModel, IChildWindowViewModel, INotifyDataErrorInfo
    {
        public BoxOnViewModel(IPaginationService paginationService, IAudioDeviceManager audioDeviceManager)
        {
            _paginationService = paginationService;
            _audioDeviceManager = audioDeviceManager;

            // Prism's ErrorsContainer calls this whenever a property's error list changes. The
            // callback reads SubmitCommand when it runs, which happens only after the constructor
            // has assigned it, because ButtonLabel is first set in Init.
            _errorsContainer = new ErrorsContainer<string>(property =>
            {
                RaiseErrorsChanged(property);
                (SubmitCommand as DelegateCommand).RaiseCanExecuteChanged();
            });
            
            SubmitCommand = new DelegateCommand(() =>
            {
                if (_completeSource != null)
                {
                    // The device is read from the manager again at submit time; the TargetDevice
                    // string shown in the dialog is not used.
                    _completeSource.SetResult(new BoxOnInfo
                    {
                        ButtonLabel = ButtonLabel,
                        TargetPage = SelectedPage?.Page,
                        TargetDevice = _audioDeviceManager.GetDefaultDevice(CallType.SipVoice)
                    });
                    // The source is cleared before IsOpen is set to false, so the IsOpen setter
                    // does not also call SetResult(null) on the same source.
                    _completeSource = null;
                    IsOpen = false;
                }
            },
            () => { return !HasErrors; }
            );
        }

        public bool IsOpen
        {
            get => _isOpen;
            set
            {
                // SetProperty returns true only on a real change, so setting an already closed
                // dialog to closed does nothing.
                if (SetProperty(ref _isOpen, value))
                    if (value == false && _completeSource != null)
                    {
                        _completeSource.SetResult(null);
                        _completeSource = null;
                    }
            }
        }

        public string TargetDevice
        {
            get => _targetDevice;
            set => SetProperty(ref _targetDevice, value);
        }

        public ICommand SubmitCommand { get; }

        public ObservableCollection<IConnectionPage> Pages
        {
            get => _pages;
            set => SetProperty(ref _pages, value);
        }

        public IConnectionPage SelectedPage
        {
            get => _selectedPage;
            set => SetProperty(ref _selectedPage, value);
        }

        public string ButtonLabel
        {
            get => _buttonLabel;
            set
            {
                // Validation runs only when the text actually changes; assigning the same label
                // again leaves the earlier errors in place.
                if (SetProperty(ref _buttonLabel, value))
                    _errorsContainer.SetErrors(nameof(ButtonLabel), ValidateLabel(value));
            }
        }

        public bool HasErrors => _errorsContainer.HasErrors;

        /// <summary>
        /// Calls are ordered so the source is stored before anything else, and IsOpen is set last,
        /// once all bound values are filled in.
        /// </summary>
        public void Init(TaskCompletionSource<BoxOnInfo> completeSource, string buttonLabel)
        {
            _completeSource = completeSource;
            Pages = new ObservableCollection<IConnectionPage>(
                _paginationService.GetSelectablePages());
            // Null if no page is selectable; Submit then sends a null TargetPage.
            SelectedPage =
                Pages.FirstOrDefault(
                    p => p.IsSelectable);
            ButtonLabel = buttonLabel;
            // Display text only; the BoxOnInfo reads the device itself.
            TargetDevice = _audioDeviceManager.GetDefaultDevice(CallType.SipVoice).ToLongString();
            IsOpen = true;
        }

        public IEnumerable GetErrors(string propertyName) => _errorsContainer.GetErrors(propertyName);

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;
        protected void RaiseErrorsChanged(string propertyName) => ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));

        /// <summary>
        /// A null value skips the length check; null or empty yields only the "empty" error,
        /// because the regex accepts an empty string.
        /// </summary>
        private static IEnumerable<string> ValidateLabel(string value)
        {
            // For example, a 40-character label made of letters gives only this error, because the
            // regex test passes.
            if (value?.Length > 32) yield return $"Labels cannot exceed {32} characters";
            if (string.IsNullOrEmpty(value)) yield return "Name can't be empty.";
            if (!_validationRegex.IsMatch(value ?? string.Empty))
                yield return "Only alphanumeric, space, and '+-,/.' allowed";
        }

        /// <summary>
        /// Allows ASCII letters, digits, space and the characters + - , / . in any number.
        /// </summary>
        private static readonly Regex _validationRegex =
            new Regex("^[a-zA-Z0-9+\\-,/. ]*$", RegexOptions.Compiled);

        private IPaginationService _paginationService;
        private IAudioDeviceManager _audioDeviceManager;
        private readonly ErrorsContainer<string> _errorsContainer;
        private ObservableCollection<IConnectionPage> _pages;
        private bool _isOpen;
        private IConnectionPage _selectedPage;
        private string _buttonLabel;
        /// <summary>
        /// Non-null only between Init and the first completion, whether by Submit or by closing.
        /// </summary>
        private TaskCompletionSource<BoxOnInfo> _completeSource;
        private string _targetDevice;
    }
}
