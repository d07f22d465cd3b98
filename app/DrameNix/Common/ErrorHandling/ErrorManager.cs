/*
 * Keeps the most recently reported errors, warnings and info messages in one newest-first list
 * capped at 100, for binding in a WPF view. The Register methods wrap their input in an ErrorInfo
 * and queue the insert on the dispatcher, where the flags and per-level counts are recomputed. The
 * display flags drive a filter on the collection's default view, and ClearCommand empties the list
 * and disposes every item. The last constructed manager is exposed through the static Instance.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Extensions;
using JetBrains.Annotations;
using Prism.Commands;
using Prism.Mvvm;

namespace DrameNix.Common.ErrorHandling
{
  public class ErrorManager : BindableBase, IErrorManager
  {
    /// <summary>
    /// Cap on stored items; once it is reached, each new item pushes out the oldest.
    /// </summary>
    private static readonly int MAX_NUMBER_ITEM = 100;
    private readonly IDispatcherProvider _dispatcherProvider;
    private readonly IUserInfoCacheService _userInfoCacheService;
    private bool _displayError;
    private bool _displayInfo;
    private bool _displayWarning;
    private int _errorCount;
    private ObservableCollection<IErrorInfo> _errorInfo;
    private bool _hasError;
    private bool _hasWarning;
    private int _infoCount;
    private int _warningCount;

    public ErrorManager(IDispatcherProvider dispatcherProvider, IUserInfoCacheService userInfoCacheService)
    {
      // Only errors are shown by default; warnings and info stay filtered out until their flags
      // are turned on.
      _displayError = true;
      _displayInfo = false;
      _displayWarning = false;

      _dispatcherProvider = dispatcherProvider;
      _userInfoCacheService = userInfoCacheService;
      ErrorInfo = new ObservableCollection<IErrorInfo>();
      // The filter must be attached after ErrorInfo is assigned, because it belongs to that
      // collection's default view; a collection assigned later would not carry it.
      UpdateDisplayList();

      Instance = this;

      ClearCommand = new DelegateCommand(() =>
      {
        // The list is copied before Clear so the items can still be disposed after they leave the
        // collection.
        var list = ErrorInfo.ToList();
        ErrorInfo.Clear();
        foreach (var errorInfo in list)
        {
          errorInfo.Dispose();
        }
        HasError = false;
        HasWarning = false;
        RefreshCount();
      });
    }

    public static IErrorManager Instance { get; private set; }

    public ObservableCollection<IErrorInfo> ErrorInfo
    {
      get { return _errorInfo; }
      set { SetProperty(ref _errorInfo, value); }
    }

    public bool IsTargetRegistered { get; set; }

    public bool HasError
    {
      get { return _hasError; }
      set { SetProperty(ref _hasError, value); }
    }

    public bool HasWarning
    {
      get { return _hasWarning; }
      set { SetProperty(ref _hasWarning, value); }
    }

    [UsedImplicitly] public ICommand ClearCommand { get; }

    public bool DisplayError
    {
      get { return _displayError; }
      set
      {
        SetProperty(ref _displayError, value);
        UpdateDisplayList();
      }
    }

    public bool DisplayWarning
    {
      get { return _displayWarning; }
      set
      {
        SetProperty(ref _displayWarning, value);
        UpdateDisplayList();
      }
    }

    public bool DisplayInfo
    {
      get { return _displayInfo; }
      set
      {
        SetProperty(ref _displayInfo, value);
        UpdateDisplayList();
      }
    }

    public int ErrorCount
    {
      get { return _errorCount; }
      set { SetProperty(ref _errorCount, value); }
    }

    public int WarningCount
    {
      get { return _warningCount; }
      set { SetProperty(ref _warningCount, value); }
    }

    public int InfoCount
    {
      get { return _infoCount; }
      set { SetProperty(ref _infoCount, value); }
    }

    private void RefreshCount()
    {
      ErrorCount = ErrorInfo.Count(e => e.ErrorLevel == ErrorLevel.Error);
      InfoCount = ErrorInfo.Count(e => e.ErrorLevel == ErrorLevel.Info);
      WarningCount = ErrorInfo.Count(e => e.ErrorLevel == ErrorLevel.Warning);
    }

    public void RegisterError(string message, Exception e, bool logged)
    {
      AddError(new ErrorInfo(message, e, ErrorLevel.Error, logged));
    }

    public void RegisterInfo(string message, Exception e, bool logged)
    {
      AddError(new ErrorInfo(message, e, ErrorLevel.Info, logged));
    }

    public void RegisterWarning(string message, Exception e, bool logged)
    {
      AddError(new ErrorInfo(message, e, ErrorLevel.Warning, logged));
    }
    
    private void AddError(IErrorInfo error)
    {
      // The collection bound to the view is changed only on the dispatcher's thread, and the
      // Register methods return before the item is added.
      _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
      {
        if (ErrorInfo.Count >= MAX_NUMBER_ITEM)
        {
          // Newest items are inserted at index 0, so the last index holds the oldest one.
          ErrorInfo.RemoveAt(ErrorInfo.Count - 1);
        }

        ErrorInfo.Insert(0, error);

        HasError = ErrorInfo.Any(e => e.ErrorLevel == ErrorLevel.Error);
        // A warning is flagged only when no error is present, so at most one of HasError and
        // HasWarning is true.
        HasWarning = !HasError && ErrorInfo.Any(e => e.ErrorLevel == ErrorLevel.Warning);
        RefreshCount();
      }));
    }

    private void UpdateDisplayList()
    {
      CollectionViewSource.GetDefaultView(ErrorInfo).Filter =
       e =>
       {
         // Items that are not the concrete ErrorInfo type are hidden regardless of the flags.
         var error = e as ErrorInfo;

         if (error == null)
         {
           return false;
         }

          return error.ErrorLevel == ErrorLevel.Error && DisplayError ||
                error.ErrorLevel == ErrorLevel.Warning && DisplayWarning ||
                error.ErrorLevel == ErrorLevel.Info && DisplayInfo;
       };
    }
  }
}
