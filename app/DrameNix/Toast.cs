// Stands in for Toast, which no part holds: the toast that the Shell's view model shows, its text
// as IToast has it.
namespace DrameNix;

using DrameNix.Common;

public class Toast : IToast
{
    public Toast(string text)
    {
        Text = text;
    }

    public string Text { get; set; }
}
