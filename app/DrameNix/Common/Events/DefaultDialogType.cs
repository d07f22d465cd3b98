/*
 * Which of Ok or Cancel is the dialog default.
 */
namespace DrameNix.Common.Events {
    public enum DefaultDialogType {
        Ok,
        Cancel
    }
}
