/*
 * Describes a proxy settings child window: switches for the proxy, auto-detection and credentials,
 * address and port, and a user name with a SecureString password, plus OK and cancel.
 */
using System.Windows.Input;
using System.Security;
using DrameNix.Common.Components.Core;

namespace QuabeVia.Components.Authentication
{
public interface IProxySettingsViewModel : IChildWindowViewModel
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
