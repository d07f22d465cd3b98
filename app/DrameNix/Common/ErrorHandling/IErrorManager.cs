/*
 * Contract for the collection of error entries, with flags, display toggles, a counter per
 * severity and a clear command. The three register methods take a message, an optional exception
 * and a logged flag.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace DrameNix.Common.ErrorHandling
{
    public interface IErrorManager
	{
		ObservableCollection<IErrorInfo> ErrorInfo { get; set; }

		bool IsTargetRegistered { get; set; }

        bool HasError { get; set; }

        bool HasWarning { get; set; }

		ICommand ClearCommand { get; }

        bool DisplayError { get; set; }

        bool DisplayWarning { get; set; }

        bool DisplayInfo { get; set; }

        int ErrorCount { get; set; }

        int WarningCount { get; set; }

        int InfoCount { get; set; }

        /// <summary>
        /// ErrorManagerTarget passes true for logged, while the ErrorManagerExtension methods pass
        /// false.
        /// </summary>
        void RegisterError(string message, System.Exception e, bool logged);

        void RegisterInfo(string message, System.Exception e, bool logged);
        void RegisterWarning(string message, System.Exception e, bool logged);
    }
}
