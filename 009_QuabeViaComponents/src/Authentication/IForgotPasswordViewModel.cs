/*
 * Describes a forgot-password child window with a user name, an email, and OK and cancel commands.
 */
using DrameNix.Common.Components.Core;
using System.Windows.Input;

namespace QuabeVia.Components.Authentication
{
public interface IForgotPasswordViewModel : IChildWindowViewModel
    {
        ICommand CancelCommand { get; set; }
        string Email { get; set; }
        ICommand OkCommand { get; set; }
        string UserName { get; set; }
    }
}
