// Stands in for NamedPipeServer of the C9NamedPipe library, which no part holds: waits for one
// client on the named pipe, reads its requests and writes the responses, each message prefixed
// with its length as a varint (protobuf's delimited form).
using System;
using System.IO.Pipes;
using System.Threading.Tasks;
using C9LocalController.Protocol;
using Google.Protobuf;

namespace C9NamedPipe
{
    public class NamedPipeServer : INamedPipeServer
    {
        private readonly object _writeLock = new object();
        private NamedPipeServerStream _pipe;

        public bool IsConnected => _pipe?.IsConnected ?? false;

        public async Task StartAsync(string pipeName, ISymphonyNamedPipeClient client)
        {
            _pipe?.Dispose();
            var pipe = _pipe = new NamedPipeServerStream(pipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            await pipe.WaitForConnectionAsync();
            client.NotifyConnected();
            _ = Task.Run(() => Read(pipe, client));
        }

        public void Publish(Response response)
        {
            lock (_writeLock)
            {
                response.WriteDelimitedTo(_pipe);
                _pipe.Flush();
            }
        }

        private static void Read(NamedPipeServerStream pipe, ISymphonyNamedPipeClient client)
        {
            try
            {
                var input = new CodedInputStream(pipe, true);
                while (!input.IsAtEnd)
                {
                    var request = new Request();
                    input.ReadMessage(request);
                    client.NotifyMessage(request);
                }
            }
            catch (Exception ex)
            {
                client.NotifyError(ex);
            }
            client.NotifyDisconnected();
        }
    }
}
