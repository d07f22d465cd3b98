/*
 * Ties client log archiving and uploading to the user session. At login it gets an archiver from
 * the factory and makes sure the archive folder under local application data exists. It then
 * starts both the archiver and the uploader on that folder. The archiver writes zips into the
 * folder and the uploader reads them from it. At logoff both are stopped.
 */
using C9Logging.Contracts;
using DrameNix.Common.Components.OS;
using System;
using System.IO;

namespace DrameNix.Common.Components.MediaLogUpload
{
    public class MediaLogService : IMediaLogService
    {
        private readonly ISystemIOService _systemIoService;
        private readonly ILogService _logService;
        private readonly IMediaLogUploader _mediaLogUploader;
        /// <summary>
        /// Replaced on every login with whatever the factory returns, which may be null.
        /// </summary>
        private IMediaLogArchiver _mediaLogArchiver;
        private readonly string _mediaLogArchiveFolderPath;
        private readonly IMediaLogArchiveFactory _mediaLogArchiveFactory;
        
        public MediaLogService(
            ISystemIOService systemIoService,
            ILogService logService,
            IMediaLogUploader mediaLogUploader,
            IMediaLogArchiveFactory mediaLogArchiveFactory)
        {
            _systemIoService = systemIoService;
            _logService = logService;
            _mediaLogUploader = mediaLogUploader;
            _mediaLogArchiveFactory = mediaLogArchiveFactory;

            // Fixed path computed once and shared by the archiver and the uploader.
            _mediaLogArchiveFolderPath =
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "Dalmemex_Technologies\\QuabeVia\\clientLogArchive");
        }

        public void OnLogin()
        {
            _mediaLogArchiver = _mediaLogArchiveFactory.GetMediaLogArchiver();
            // The folder check and creation run even when the factory returns null. Neither
            // component starts unless the folder is available and an archiver exists.
            if (CanArchiveOrUploadClientLogs() && _mediaLogArchiver != null)
            {
                _mediaLogArchiver.OnLogin(_mediaLogArchiveFolderPath);
                _mediaLogUploader.OnLogin(_mediaLogArchiveFolderPath);
            }
        }

        public void OnLogoff()
        {
            _logService.Debug("MediaLogService: OnLogoff started.");
            // The uploader is stopped without a check, while the archiver is null-checked because
            // the factory may not have provided one.
            _mediaLogUploader.OnLogOff();
            _mediaLogArchiver?.OnLogOff();
            _logService.Debug("MediaLogService: OnLogoff completed.");
        }

        private bool CanArchiveOrUploadClientLogs()
        {
            try
            {
                // A missing folder is logged and then created. The method returns true if the
                // creation succeeds.
                if (!_systemIoService.DirectoryExists(_mediaLogArchiveFolderPath))
                {
                    _logService.Error($"MediaLogService: clientLogArchive directory did not exist.");
                    try
                    {
                        _systemIoService.CreateDirectory(_mediaLogArchiveFolderPath);
                    }
                    catch (Exception e)
                    {
                        _logService.Error(e, $"MediaLogService: unable to create clientLogArchive directory");
                        return false;
                    }
                }
            }
            catch (UnauthorizedAccessException e)
            {
                // Only UnauthorizedAccessException from the existence check is handled here. Other
                // exceptions propagate to OnLogin.
                _logService.Error(e, $"MediaLogService: unable to check if clientLogArchive directory exists.");
                return false;
            }

            return true;
        }
    }
}
