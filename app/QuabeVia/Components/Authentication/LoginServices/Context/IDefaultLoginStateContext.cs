// Stands in for IDefaultLoginStateContext, which no part holds: the credentials of
// DefaultLoginStateContext that the default login strategy reads.
namespace QuabeVia.Components.Authentication.LoginServices.Context
{
    using System.Security;

    public interface IDefaultLoginStateContext : ILoginStateContext
    {
        string UserName { get; set; }
        SecureString Password { get; set; }
        string SsoToken { get; set; }
        bool SavePassword { get; set; }
    }
}
