/*
 * Exposes the named-pipe link's connection flag, sender and shared cache, plus async setup and
 * hooks for login and logoff.
 */
using System.Threading.Tasks;

namespace C9SymphonyIntegration
{
    public interface ISymphonyIntegrationManager
    {
        bool IsNamedPipeConnected { get; }
        Task Initialize();
        ISymphonyNamedPipeSender PipeSender { get; }
        ISymphonyCache Cache { get; }
        void OnLogin();
        void OnLogOff();
    }
}
