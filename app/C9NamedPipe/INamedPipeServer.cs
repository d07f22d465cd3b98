// Stands in for INamedPipeServer of the C9NamedPipe library, which no part holds: the pipe server
// that the Symphony integration starts, asks and publishes its responses through.
using System.Threading.Tasks;
using C9LocalController.Protocol;

namespace C9NamedPipe
{
    public interface INamedPipeServer
    {
        bool IsConnected { get; }

        Task StartAsync(string pipeName, ISymphonyNamedPipeClient client);

        void Publish(Response response);
    }
}
