/*
 * Creates a log uploader for each user at login, aimed at an archive folder under that user's
 * local application data, and disposes of it at logout after a final upload. The uploader field is
 * the only state shared between OnLogin and OnLogout, so OnLogout returns false when no login came
 * before it.
 */
using C9Logging.Contracts;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Concurrency;
using DrameNix.Contracts;
using System;
using System.Threading.Tasks;

namespace DrameNix.Common.Components.Logging;

/// <summary>
/// This class primarily tailors the log file uploads for each user.
/// </summary>
public class LogFileUploadService : ILogFileUploadService
{
    public string ArchiveDirName { get; set; } = "archive";
    public string C9LogPath { get; set; } = "Dalmemex_Technologies\\QuabeVia\\log";
    public long LogBatchTimeMillis { get; set; } = 10000;

    private readonly ISystemIOService _ioService;
    private readonly ILogService _logService;
    private readonly ITaskFactory _taskFactory;
    private readonly IProtobufService _protobufService;
    private LogFileUploader _logUploader;

    public LogFileUploadService(ILogService logService, ISystemIOService ioService, ITaskFactory taskFactory, IProtobufService protobufService)
    {
        _logService = logService;
        _ioService = ioService;
        _taskFactory = taskFactory;
        _protobufService = protobufService;
    }
    public void OnLogin(string userName)
    {
        // For user "ann" this yields LocalApplicationData\C9LogPath\ann, and the archive subfolder
        // is added below it.
        string localApplicationDirPath = _ioService.PathCombine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            C9LogPath,
            userName);

        // The current uploader, which is null on a first login, is passed to the new one's
        // constructor.
        _logUploader = new LogFileUploader(_logUploader,
            _ioService,
            _logService,
            _taskFactory,
            _protobufService,
            _ioService.PathCombine(localApplicationDirPath, ArchiveDirName),
            LogBatchTimeMillis);
    }
    
    public async Task<bool> OnLogout()
    {
        // The && short-circuits, so without an uploader nothing is awaited and the result is
        // false.
        var logUploadCompletedSuccessfully = _logUploader != null && await _logUploader.FinalUploadAsync(); 

        _logUploader?.Dispose();
        // Clearing the field makes a repeated logout return false and gives the next login null as
        // the previous uploader.
        _logUploader = null;

        return logUploadCompletedSuccessfully;
    }
}
