/*
 * How a text diff is shown: no diff, inserts only, or inserts and deletes.
 */
namespace DrameNix.Common.Controls.TextDiff
{
    public enum DiffMode { NoDiff, Insert, InsertAndDelete }

}
