/*
 * Declares login and log-off hooks, each in blocking and awaitable forms.
 */
using System.Threading.Tasks;

namespace QuabeVia.Components.Authentication
{
    public interface ILoginAware
    {
        void Login();
        Task LoginAsync();

        void LogOff();
        Task LogOffAsync();
    }
}
