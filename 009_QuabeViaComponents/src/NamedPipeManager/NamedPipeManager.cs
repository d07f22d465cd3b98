/*
 * Accepts dial requests over a named pipe and places the calls. Start creates the server pipe and
 * runs a background loop that takes one client at a time, reads one message, strips it down to a
 * number and has the speed-dial factory call it on the default registered extension through the
 * cloud dial tone device. Stop disconnects any client and closes the pipe, and Dispose only calls
 * Stop. The loop ends only when an operation throws, and that exception is logged.
 */
using System;
using System.IO.Pipes;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using MineTra.Contracts;
using C9NamedPipe;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Contracts;
using QuabeVia.Components.ExtensionAppearances;
using C9Logging.Contracts;

namespace QuabeVia.Components.NamedPipeManager
{
   public class NamedPipeManager : INamedPipeManager
   {
      private readonly ILogService _logService;
      private NamedPipeServerStream _pipeServer;
      public const string PipeName = "c9-calltotel-server";
      private ISpeedDialExtensionManagerFactory _speedDialExtensionManagerFactory;
      private IAudioDeviceManager _audioDeviceManager;

      private readonly ITaskFactory _taskFactory;

      public NamedPipeManager(ILogService logService, ISpeedDialExtensionManagerFactory speedDialExtensionManagerFactory, IAudioDeviceManager audioDeviceManager, ITaskFactory taskFactory)
      {
         _logService = logService;
         _speedDialExtensionManagerFactory = speedDialExtensionManagerFactory;
         _audioDeviceManager = audioDeviceManager;
         _taskFactory = taskFactory;
      }

      public void Start()
      {
         _pipeServer = NamedPipeFactory.CreateNamedPipe(PipeName);
         // With no pipe the listener is never started, and Stop returns at once.
         if (_pipeServer == null)
         {
            _logService.Warn("No pipe server for waiting for dial number");
            return;
         }
         _taskFactory.StartNew(WaitForDialNumAsync);
      }

      public void Stop()
      {
         if (_pipeServer == null)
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
         try
         {

            while (true)
            {
               await _pipeServer.WaitForConnectionAsync();
               // Only the first nonzero read is used, so a message is cut to that chunk of at most
               // 1024 bytes; a client that closes without sending leaves read at 0 and is skipped.
               byte[] buffer = new byte[1024];
               int read = 0;
               while (read == 0 && _pipeServer.IsConnected)
               {
                  read = await _pipeServer.ReadAsync(buffer, 0, buffer.Length);
               }
               // Disconnecting before processing frees the pipe for the next
               // WaitForConnectionAsync.
               _pipeServer.Disconnect();
               if (read == 0)
               {
                  continue;
               }


               string line = Encoding.UTF8.GetString(buffer, 0, read).Replace("%20", " ");
               _logService.Info("Dial number received: " + line);

               // Greedy removal up to the last colon on the line and the spaces after it: "dial:
               // 100" becomes "100"; text without a colon is kept whole.
               string number = Regex.Replace(line, ".*:\\s*", "");

               IAppearanceExtension<IAppearance> def = _speedDialExtensionManagerFactory.GetDefaultRegisteredExtension();
               AudioDeviceTarget specialDevices = _audioDeviceManager.CloudDialToneDefaultDevice;
               if (def != null)
               {
                  _speedDialExtensionManagerFactory.InvokeNumber(specialDevices, def, number);
               }
               else
               {
                  _logService.Error("No default extension found");
               }
            }

         }
         catch (Exception e)
         {
            _logService.Error(e, "Error while waiting for dial number");
         }
      }

      public void Dispose()
      {
         Stop();
      }
   }
}
