/*
 * Hands out the log archiver that fits the current VDI mode, resolving it by registration name
 * from the Prism container on every call. If a resolve throws, the error is logged and the method
 * returns whatever archiver an earlier successful call stored, which is null if no call has
 * succeeded yet.
 */
using System;
using Prism.Ioc;
using DrameNix.Common.Components.Gateway;
using C9Logging.Contracts;

namespace DrameNix.Common.Components.MediaLogUpload;

public class MediaLogArchiveFactory : IMediaLogArchiveFactory
{
    private readonly IContainerProvider _containerProvider;
    /// <summary>
    /// Holds the last archiver resolved successfully; it is returned when a later resolve throws.
    /// </summary>
    private IMediaLogArchiver _mediaLogArchiver;
    private readonly IVdiModeService _vdiModeService;
    private readonly ILogService _logService;
    public MediaLogArchiveFactory(IContainerProvider containerProvider, IVdiModeService vdiModeService, ILogService logService)
    {
        _containerProvider = containerProvider;
        _vdiModeService = vdiModeService;
        _logService = logService;
        
    }

    public IMediaLogArchiver GetMediaLogArchiver()
    {
        // Only VdiMode.ON selects the WIO registration; any other value takes the standard one.
        if (_vdiModeService.VdiMode == VdiMode.ON)
        {
            try
            {
                _mediaLogArchiver = _containerProvider.Resolve<IMediaLogArchiver>("MediaLogArchiverWorkInOffice");
                _logService.Info("MediaLogArchiveFactory: WIO archiver resolved.");
                return _mediaLogArchiver;
            }
            catch (Exception e)
            {
                _logService.Error("MediaLogArchiveFactory: failed to resolve WIO archiver.");
            }
        }
        else
        {
            try
            {
                _mediaLogArchiver = _containerProvider.Resolve<IMediaLogArchiver>("MediaLogArchiveStandard");
                _logService.Info("MediaLogArchiveFactory: nonWIO archiver resolved.");
                return _mediaLogArchiver;
            } catch (Exception e)
            {
                _logService.Error("MediaLogArchiveFactory: failed to resolve nonWIO archiver.");
            }
        }
        // Reached only after a failed resolve.
        return _mediaLogArchiver;
    }
}
