namespace DrameNix.Common.Events
{
    /// <summary>
    /// Selects the buttons shown by the dialog service.
    /// </summary>
    public enum DialogType
    {
        Ok,
        OkCancel,
        YesNoCancel,
        NowLater,
        Exit,
        Warning,
        /// <summary>
        /// Answered through ShowDialogTripleOption.
        /// </summary>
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
        View,
        ReLoginBeDisconnect,
        ExitBeDisconnect,
        /// <summary>
        /// The name the automation's delete-audio-profile dialog page reads.
        /// </summary>
        DeleteAudioProfileConfirmation,
        /// <summary>
        /// The remote connection approval handler's summary dialogs (a JSON list of multi-line
        /// messages), which it tells apart from every other type.
        /// </summary>
        InfoDialog,
        WarnDialog,

        // Members below are added from the callers: the same dialogs under the names they use
        // (the re-login with a countdown, and the one that tells the program will exit).
        ReloginDialog = ReLoginBeDisconnect,
        ReloginDialog_OK = ExitBeDisconnect,
        OkDialog = Ok,
        OK = Ok
    }
}
