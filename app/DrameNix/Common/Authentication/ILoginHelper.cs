/*
 * Exposes login and cancel as Prism commands for binding, plus logoff and relogin.
 */
using Prism.Commands;

namespace DrameNix.Common.Authentication
{
    public interface ILoginHelper
    {
        DelegateCommand LoginCommand { get; }
        DelegateCommand CancelCommand { get; }
        void Logoff();
        void Relogin();
    }
}
