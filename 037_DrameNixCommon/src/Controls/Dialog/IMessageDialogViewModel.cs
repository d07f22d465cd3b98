/*
 * Message dialog view model: IClosable plus load and unload hooks and an OnClosed event.
 */
using DrameNix.Common.Controls.Dialog;
using System;

namespace DrameNix.Common.Controls.Dialog
{
    public interface IMessageDialogViewModel: IClosable
    {
        void OnLoad();
        void OnUnload(object obj);
        event Action<object> OnClosed;
    }

}
