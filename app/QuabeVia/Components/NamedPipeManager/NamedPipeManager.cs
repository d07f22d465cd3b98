/*
 * Listens on a named pipe for a number to dial and places the call through the default registered
 * extension. Start creates the pipe server and starts a background loop that accepts one client at
 * a time, reads a single message, disconnects, cleans up the text and hands it to InvokeNumber
 * with the default dial-tone audio device. Stop and Dispose close the shared pipe server.
 */
using System;
using System.IO.Pipes;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using C9Logging.Contracts;
using C9NamedPipe;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using QuabeVia.Components.ExtensionAppearances;

namespace QuabeVia.Components.NamedPipeManager
{
    public class NamedPipeManager : INamedPipeManager
    {
        private readonly ILogService _logService;
        /// <summary>
        /// Created by Start and shared by the listening loop and Stop; it stays null if creation
        /// fails, and then Stop does nothing.
        /// </summary>
        private NamedPipeServerStream _pipeServer = null;
        public const string PipeName = "c9-calltotel-server";
        private ISpeedDialExtensionManagerFactory _speedDialExtensionManagerFactory;
        private IAudioDeviceManager _audioDeviceManager;
        private readonly ITaskFactory _taskFactory;

        public NamedPipeManager(
            ILogService logService,
            ISpeedDialExtensionManagerFactory speedDialExtensionManagerFactory,
            IAudioDeviceManager audioDeviceManager,
            ITaskFactory taskFactory)
        {
            _logService = logService;
            _speedDialExtensionManagerFactory = speedDialExtensionManagerFactory;
            _audioDeviceManager = audioDeviceManager;
            _taskFactory = taskFactory;
        }

        public void Start()
        {
            _pipeServer = NamedPipeFactory.CreateNamedPipe(PipeName, _logService);
            if (_pipeServer == null)
            {
                _logService.Warn("No pipe server for waiting for dial number");
                return;
            }
            //start listening for dialnumber
           _ = _taskFactory.StartNew(WaitForDialNumAsync);
        }

        public void Stop()
        {
            if(_pipeServer == null)
            {
                return;
            }

            if (_pipeServer.IsConnected)
            {
                _pipeServer.Disconnect();
                _pipeServer.Flush();
            }
            _pipeServer.Close();
        }

        private async Task WaitForDialNumAsync()
        {
            // Any exception leaves the loop for good after a warning is logged; nothing restarts
            // it.
            try
            {
                while (true)
                {
                    await _pipeServer.WaitForConnectionAsync();
                    //Read the dial number from the pipe client
                    var buffer = new byte[1024];
                    // Only the first read that returns data is used, and it holds at most 1024
                    // bytes.
                    var bytesRead = 0;
                    while (bytesRead == 0 && _pipeServer.IsConnected)
                    {
                        // The read repeats until at least one byte arrives or the client leaves.
                        bytesRead = await _pipeServer.ReadAsync(buffer, 0, buffer.Length);
                    }

                    // Disconnecting returns the server to a state where the next
                    // WaitForConnectionAsync can accept a new client.
                    _pipeServer.Disconnect();
                    // A client that left without sending anything dials nothing.
                    if (bytesRead == 0)
                    {
                        continue;
                    }

                    var dialNumber = Encoding.UTF8.GetString(buffer, 0, bytesRead).Replace("%20", " ");
                    _logService.Info("Dial number received: " + dialNumber);
                    // Removes everything up to the last colon on the line plus any whitespace
                    // after it, so "tel:%20123" becomes "tel: 123" above and then "123" here.
                    var formattedDialNumber = Regex.Replace(dialNumber, ".*:\\s*", "");

                    var defaultExtension = _speedDialExtensionManagerFactory.GetDefaultRegisteredExtension();
                    var deviceConfig = _audioDeviceManager.CloudDialToneDefaultDevice;
                    if (defaultExtension != null)
                    {
                        // The remaining arguments are the same for every number received over the
                        // pipe.
                        _speedDialExtensionManagerFactory.InvokeNumber(deviceConfig, defaultExtension, formattedDialNumber, string.Empty, false, false, false);
                    }
                    else
                    {
                        _logService.Error($"No default extension found");
                    }
                }
            }
            catch (Exception e)
            {
                _logService.Warn(e,$"Error while waiting for dial number");
            }
        }

        /// <summary>
        /// Disposing only stops the pipe server; the injected services are left alone.
        /// </summary>
        public void Dispose()
        {
            Stop();
        }
    }
}
