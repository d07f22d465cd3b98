/*
 * Adds a Symphony status code to a login state context that raises property changes.
 * SetSymphonyStatusCode returns bool.
 */
using System.ComponentModel;

namespace QuabeVia.Components.Authentication.LoginServices.Context
{
    public interface ISymphonyLoginStateContext : ILoginStateContext, INotifyPropertyChanged
    {
        SymphonyLoginStatusCode StatusCode { get; }

        bool SetSymphonyStatusCode(SymphonyLoginStatusCode statusCode);
    }
}
