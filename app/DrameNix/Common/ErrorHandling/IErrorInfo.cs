/*
 * Error entry that notifies on property changes and can be disposed. It holds an exception, a
 * message, a level, a time, a logged flag and child entries. GetAllErrorMessage writes into a
 * builder at a given nesting level.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text;

namespace DrameNix.Common.ErrorHandling
{
    public interface IErrorInfo : INotifyPropertyChanged, IDisposable
    {
        Exception Exception { get; set; }

        string ErrorMessage { get; set; }

        ObservableCollection<IErrorInfo> Children { get; set; }

        ErrorLevel ErrorLevel { get; set; }

        /// <summary>
        /// Time is settable, so the entry's timestamp is chosen by the caller.
        /// </summary>
        DateTime Time { get; set; }

        bool Logged { get; set; }

        string DetailMessage { get; }

        void GetAllErrorMessage(StringBuilder builder, int level);
    }
}
