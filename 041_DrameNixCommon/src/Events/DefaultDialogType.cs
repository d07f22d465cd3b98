/*
 * The default dialog choice: Ok (0) or Cancel (1).
 */
namespace DrameNix.Common.Events
{
    public enum DefaultDialogType
    {
        Ok,
        Cancel
    }
}
