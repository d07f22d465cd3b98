/*
 * Child window view model for the forgot password dialog, holding the user name and email with OK,
 * cancel and email-address commands.
 */
using DrameNix.Common.Components.Core;
using System.ComponentModel;
using System.Windows.Input;

namespace QuabeVia.Components.Authentication
{
	public interface IForgotPasswordViewModel : IChildWindowViewModel, INotifyPropertyChanged
	{
		ICommand CancelCommand { get; set; }

		string Email { get; set; }

		ICommand OkCommand { get; set; }

		string UserName { get; set; }

        ICommand ClickEmailAddressCommand { get; }
    }
}
