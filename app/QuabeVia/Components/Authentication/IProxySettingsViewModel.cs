/*
 * Child window view model for proxy settings, with switches for proxy use, auto-detection and
 * credentials. It also holds the address, port, user name and a secure-string password, and the
 * user confirms or discards them through OK and cancel.
 */
using DrameNix.Common.Components.Core;
using System.ComponentModel;
using System.Security;
using System.Windows.Input;

namespace QuabeVia.Components.Authentication
{
	public interface IProxySettingsViewModel : IChildWindowViewModel, INotifyPropertyChanged
	{
		string Address { get; set; }
		bool EnableAutoProxyDetection { get; set; }
		bool EnableProxy { get; set; }
		bool EnableProxyCredentials { get; set; }
		SecureString Password { get; set; }
		int Port { get; set; }
		string UserName { get; set; }
        ICommand OkCommand { get; }
        ICommand CancelCommand { get; }
    }
}
