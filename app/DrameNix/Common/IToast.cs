/*
 * Toast message whose text can be read or set.
 */
namespace DrameNix.Common
{
    public interface IToast
    {
        string Text { get; set; }
    }
}
