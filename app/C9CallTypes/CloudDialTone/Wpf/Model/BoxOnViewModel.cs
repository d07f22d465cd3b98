/*
 * Backs the dialog that collects a label and target page for a new box-on button and hands the
 * answer back through a TaskCompletionSource. Init stores the pending source, loads the selectable
 * pages and preselects the first selectable one, sets and validates the label, shows the default
 * cloud dial tone device and opens the dialog. Submit completes the source with the entered
 * values, closing the dialog any other way completes it with null, and the source is cleared right
 * after either.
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
using C9CallTypes.CloudDialTone.Contracts;
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Core;
using DrameNix.Contracts;
using DrameNix.Contracts.Pagination;
using Prism.Commands;
using Prism.Mvvm;

namespace C9CallTypes.CloudDialTone.Wpf.Model
{
  public class BoxOnViewModel : BindableBase, IBoxOnViewModel
  {
    /// <summary>
    /// Anchored at both ends, so the whole label must be letters, digits, spaces or the characters
    /// + - , / . and an empty string matches.
    /// </summary>
    private static readonly Regex _validationRegex = new Regex(@"^[a-zA-Z0-9+\-,/. ]*$", RegexOptions.Compiled);

    private readonly IPaginationService _paginationService;
    private readonly IAudioDeviceManager _audioDeviceManager;

    private readonly ErrorsContainer<string> _errorsContainer;
    private ObservableCollection<IConnectionPage> _pages;
    private bool _isOpen;
    private IConnectionPage _selectedPage;
    private string _buttonLabel;
    private TaskCompletionSource<BoxOnInfo> _completeSource;
    private string _targetDevice;

    public BoxOnViewModel(IPaginationService paginationService, IAudioDeviceManager audioDeviceManager)
    {
      _paginationService = paginationService;
      _audioDeviceManager = audioDeviceManager;
      // SetErrors, which invokes this callback, is called only from the ButtonLabel setter, so
      // SubmitCommand is already assigned by then; the callback re-evaluates whether Submit is
      // enabled.
      _errorsContainer = new ErrorsContainer<string>(property =>
      {
        RaiseErrorsChanged(property);
        (SubmitCommand as DelegateCommand).RaiseCanExecuteChanged();
      });

      SubmitCommand = new DelegateCommand(
        () =>
        {
          if (_completeSource != null)
          {
            // The device is fetched again here rather than taken from the TargetDevice text, and
            // the page is null when nothing is selected.
            _completeSource.SetResult(new BoxOnInfo
            {
              ButtonLabel = ButtonLabel,
              TargetPage = SelectedPage?.Page,
              TargetDevice = _audioDeviceManager.GetDefaultDevice(CallType.CloudDialTone)
            });
            // Clearing the source before IsOpen = false stops the setter from calling
            // SetResult(null) on an already completed source, which would throw.
            _completeSource = null;
            IsOpen = false;
          }
        },
        () => !HasErrors);
    }

    public bool IsOpen
    {
      get => _isOpen;
      set
      {
        // SetProperty reports real changes only, so closing an already closed dialog does nothing.
        if (SetProperty(ref _isOpen, value) && !value)
        {
          _completeSource?.SetResult(null);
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
        // Validation runs only on a real change, so assigning the current label keeps the old
        // errors.
        if (SetProperty(ref _buttonLabel, value))
        {
          // manually (re)validate on property change
          _errorsContainer.SetErrors(nameof(ButtonLabel), ValidateLabel(value));
        }
      }
    }

    public bool HasErrors => _errorsContainer.HasErrors;

    #region methods

    public void Init(TaskCompletionSource<BoxOnInfo> completeSource, string buttonLabel)
    {
      _completeSource = completeSource;
      Pages = new ObservableCollection<IConnectionPage>(_paginationService.GetSelectablePages());
      SelectedPage = Pages.FirstOrDefault(p => p.IsSelectable);
      ButtonLabel = buttonLabel;
      TargetDevice = _audioDeviceManager.GetDefaultDevice(CallType.CloudDialTone).ToLongString();
      IsOpen = true;
    }

    #endregion

    #region validation

    /// <summary>
    /// Occurs when the validation errors have changed for a property or for the entire entity.
    /// </summary>
    public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

    public IEnumerable GetErrors(string propertyName)
    {
      return _errorsContainer.GetErrors(propertyName);
    }

    protected void RaiseErrorsChanged(string propertyName)
    {
      ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
    }

    private static IEnumerable<string> ValidateLabel(string value)
    {
      // A 33-character label yields only the length error, and an empty label yields only the
      // empty error, since the pattern accepts empty text.
      const int maxLength = 32;
      // A null label skips the length check and is reported by the empty check.
      if (value?.Length > maxLength)
      {
        yield return $"Labels cannot exceed {maxLength} characters";
      }

      if (string.IsNullOrEmpty(value))
      {
        yield return $"Name can't be empty.";
      }

      if (!_validationRegex.IsMatch(value ?? string.Empty))
      {
        yield return $@"Only alphanumeric, space, and '+-,/.' allowed";
      }
    }

    #endregion
  }
}
