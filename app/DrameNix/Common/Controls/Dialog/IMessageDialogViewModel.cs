using System;

namespace DrameNix.Common.Controls.Dialog
{
    /// <summary>
    /// View Model associated to the MessageDialogControl
    /// </summary>
    public interface IMessageDialogViewModel : IClosable
    {
        void OnLoad();
        /// <summary>
        /// Returning false keeps the dialog open.
        /// </summary>
        bool CanUnload();
        void OnUnload(object obj);
        event Action<object> OnClosed;
    }
}
