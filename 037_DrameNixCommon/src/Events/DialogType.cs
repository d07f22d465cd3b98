/*
 * Dialog kinds, named mostly after the buttons they offer, such as OkCancel or CancelDelete. Ok is
 * zero and the values rise in declared order.
 */
namespace DrameNix.Common.Events {
    public enum DialogType {
        Ok,
        OkCancel,
        YesNoCancel,
        NowLater,
        Exit,
        Warning,
        CancelClearOnThisPageClearOnAllPages,
        CancelClear,
        CancelLeave,
        CancelDelete,
        CancelRemove,
        YesNo,
        Shutdown,
        ReloadDismiss,
        Dismiss,
        Cancel,
        CustomTextSingle,
        DeleteCdt,
        InputSubmit,
        View
    }
}
