/*
 * Lists the text diff modes, from no diff up to inserts and deletes.
 */
namespace DrameNix.Common.Controls.TextDiff
{
    public enum DiffMode
    {
        NoDiff,
        Insert,
        InsertAndDelete
    }
}
