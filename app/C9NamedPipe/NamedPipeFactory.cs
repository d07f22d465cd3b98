// Stands in for NamedPipeFactory of the C9NamedPipe library, which no part holds: creates the
// server end of a named pipe, or logs why it cannot and gives null (QuabeVia's NamedPipeManager).
using System;
using System.IO.Pipes;
using C9Logging.Contracts;

namespace C9NamedPipe
{
    public static class NamedPipeFactory
    {
        public static NamedPipeServerStream CreateNamedPipe(string pipeName, ILogService logService)
        {
            try
            {
                return new NamedPipeServerStream(pipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            }
            catch (Exception e)
            {
                logService.Error(e, $"Named pipe could not be created. pipe={pipeName}");
                return null;
            }
        }
    }
}
