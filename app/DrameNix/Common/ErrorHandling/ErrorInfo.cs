/*
 * Wraps a reported message and an optional exception as a bindable error record, turning the
 * exception's inner exceptions into a tree of child records at the same level. Each record stamps
 * its creation time in local time, can print itself and all its descendants depth-first into a
 * StringBuilder, and disposes the whole tree on Dispose.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Prism.Mvvm;

namespace DrameNix.Common.ErrorHandling
{
  public class ErrorInfo : BindableBase, IErrorInfo
  {
    private ObservableCollection<IErrorInfo> _children;
    private ErrorLevel _errorLevel;
    private string _errorMessage;
    private Exception _exception;
    private DateTime _time;
    private bool _logged;

    /// <summary>
    /// Children stays null when there is no exception or it has no inner exception; child records
    /// always get an empty message and logged set to false.
    /// </summary>
    public ErrorInfo(string message, Exception e, ErrorLevel errorLevel, bool logged)
    {
      ErrorLevel = errorLevel;

      if (e != null)
      {
        var aggregateException = e as AggregateException;
        if (aggregateException != null)
        {
          // An AggregateException yields one child per entry in InnerExceptions, and each child
          // recurses the same way.
          Children = new ObservableCollection<IErrorInfo>(aggregateException.InnerExceptions.Select(x => new ErrorInfo(string.Empty, x, errorLevel, false)));
        }
        else if (e.InnerException != null)
        {
          Children = new ObservableCollection<IErrorInfo> {new ErrorInfo(string.Empty, e.InnerException, errorLevel, false)};
        }

        Exception = e;
        // For message "Save failed" and exception message "Disk full", ErrorMessage becomes "Save
        // failed Disk full".
        ErrorMessage = string.IsNullOrEmpty(message) ? e.Message : message + " " + e.Message;
      }
      else
      {
        // With no exception and no message, level Warning yields "Warning without any detail has
        // been reported".
        ErrorMessage = string.IsNullOrEmpty(message) ? string.Format("{0} without any detail has been reported", errorLevel) : message;
      }

      Time = DateTime.Now;
      Logged = logged;
    }

    public ObservableCollection<IErrorInfo> Children
    {
      get { return _children; }
      set { SetProperty(ref _children, value); }
    }

    public ErrorLevel ErrorLevel
    {
      get { return _errorLevel; }
      set { SetProperty(ref _errorLevel, value); }
    }

    public string ErrorMessage
    {
      get { return _errorMessage; }
      set { SetProperty(ref _errorMessage, value); }
    }

    public Exception Exception
    {
      get { return _exception; }
      set { SetProperty(ref _exception, value); }
    }

    public DateTime Time
    {
      get { return _time; }
      set { SetProperty(ref _time, value); }
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Children are disposed before the references are dropped, so disposing the root releases the
    /// whole tree.
    /// </summary>
    private void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (Children != null)
        {
          foreach (var errorInfo in Children)
          {
            errorInfo.Dispose();
          }
        }
        Children = null;
        Exception = null;
      }
    }

    public bool Logged
    {
      get { return _logged; }
      set { SetProperty(ref _logged, value); }
    }

    public string DetailMessage => ErrorMessage + " " + Environment.NewLine + " " + Exception?.StackTrace;

    /// <summary>
    /// Each record writes a header with its depth, then its DetailMessage; children follow one
    /// level deeper, each after a newline, so a root with one inner exception prints Level 0 then
    /// Level 1.
    /// </summary>
    public void GetAllErrorMessage(StringBuilder builder, int level)
    {
      builder.Append(string.Format("Level {0} :{1}", level, Environment.NewLine));
      builder.Append(DetailMessage);

      if (Children != null)
      {
        foreach (var errorInfo in Children)
        {
          builder.Append(Environment.NewLine);
          errorInfo.GetAllErrorMessage(builder, level + 1);
        }
      }
    }
  }
}
