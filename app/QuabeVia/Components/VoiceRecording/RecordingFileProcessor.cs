/*
 * Declares an abstract file processor that adds a database queue manager and a recording queue
 * database manager to the base constructor's arguments and stores them privately.
 */
using System.Text.RegularExpressions;
using C9Logging.Contracts;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.VoiceRecording;

namespace QuabeVia.Components.VoiceRecording
{
    public abstract class RecordingFileProcessor : AbstractFileProcessor
    {
        private readonly IDatabaseQueueManager _databaseQueueManager;
        private readonly IRecordingQueueDatabaseManager _recordingQueueDatabaseManager;

        protected RecordingFileProcessor(ILogService logService,
            IUserPreferenceCacheService userPreferenceCacheService,
            ISystemIOService systemIoService, Regex fileNameRegex, 
            IRecordingLocationService recordingLocationService,
            IVdiModeService vdiModeService,
            IDatabaseQueueManager databaseQueueManager,
            IRecordingQueueDatabaseManager recordingQueueDatabaseManager) :
            base(logService, userPreferenceCacheService, systemIoService, fileNameRegex, recordingLocationService)
        {
            _databaseQueueManager = databaseQueueManager;
            _recordingQueueDatabaseManager = recordingQueueDatabaseManager;
        }

        /// <summary>
        /// Redeclaring OnThread as abstract makes every derived processor supply its own worker
        /// loop.
        /// </summary>
        protected abstract override void OnThread();
    }
}
