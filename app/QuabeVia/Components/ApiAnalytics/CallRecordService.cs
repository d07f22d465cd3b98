/*
 * Turns a queued recording file into a call record, uploads the record with the file's bytes over
 * HTTP, and queues it for retry when the upload fails. Subclasses override Process to build their
 * own record through CreateCallRecord and then call Upload; the base Process builds nothing.
 * Upload posts the record and stores it in the Call_Record_Upload_Retries table on a failed status
 * or an exception. It then creates a user-facing notification whatever the outcome and deletes the
 * record's universal activity records. Group names found for far-end users are kept in a
 * per-instance dictionary that later calls reuse.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using C9Logging.Contracts;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Events;
using DrameNix.Common.Models;
using DrameNix.Common.Models.Groups;
using QuabeVia.Components.RequestInvitation;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.VoiceRecording;
using Newtonsoft.Json;
using Prism.Events;
using Prism.Ioc;
using ILogService = C9Logging.Contracts.ILogService;

namespace QuabeVia.Components.ApiAnalytics
{
    public class CallRecordService : ICallRecordService
    {
        protected readonly ILogService _logService;
        protected readonly IDbActivityRecordService DbActivityRecordService;
        protected readonly IUserPreferenceCacheService UserPreferenceCacheService;
        protected readonly IApplicationSettingsCacheService ApplicationSettingsCacheService;
        protected readonly IAudioProfileStore AudioProfileStore;
        private readonly ICallRecordNotificationService _callRecordNotificationService;
        protected readonly ISystemIOService _ioService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IDatabaseQueueManager _databaseQueueManager;
        private readonly ICallRecordUploadRetryService _callRecordUploadRetryService;
        /// <summary>
        /// Maps group id to group name for the life of this instance; only GetGroupName fills it,
        /// only with non-empty names, and nothing here clears it.
        /// </summary>
        private readonly Dictionary<int, string> _groupNamesCache;
        private readonly ICallRecordHttpClient _callRecordHttpClient;
        private readonly IRecordingLocationService _recordingLocationService;
        private readonly IInvitationService _invitationService;

        /// <summary>
        /// The base class reports Undefined and subclasses override this; Upload reads the type
        /// from the record itself, not from this property.
        /// </summary>
        protected virtual CallRecordType CallRecordType { get => CallRecordType.Undefined; }

        protected CallRecordService(ILogService logService,
            IDbActivityRecordService dbActivityRecordService,
            IDatabaseQueueManager databaseQueueManager,
            IUserPreferenceCacheService userPreferenceCacheService,
            ICallRecordUploadRetryService callRecordUploadRetryService,
            IUserInfoCacheService userInfoCacheService,
            IEventAggregator eventAggregator,
            ICallRecordHttpClient callRecordHttpClient,
            IApplicationSettingsCacheService applicationSettingsCacheService,
            ICallRecordNotificationService callRecordNotificationService,
            ISystemIOService ioService,
            IRecordingLocationService recordingLocationService,
            IInvitationService invitationService,
            IAudioProfileStore audioProfileStore)
        {
            _logService = logService;
            DbActivityRecordService = dbActivityRecordService;
            _databaseQueueManager = databaseQueueManager;
            UserPreferenceCacheService = userPreferenceCacheService;
            _callRecordUploadRetryService = callRecordUploadRetryService;
            _userInfoCacheService = userInfoCacheService;
            // The handler runs on a background thread; the base OnLoginCompleted is empty, so only
            // a subclass override does anything on login.
            eventAggregator.GetEvent<LoginCompleted>().Subscribe(OnLoginCompleted, ThreadOption.BackgroundThread);
            _callRecordHttpClient = callRecordHttpClient;
            ApplicationSettingsCacheService = applicationSettingsCacheService;
            _callRecordNotificationService = callRecordNotificationService;
            _groupNamesCache = new Dictionary<int, string>();
            _ioService = ioService;
            _recordingLocationService = recordingLocationService;
            _invitationService = invitationService;
            AudioProfileStore = audioProfileStore;
        }

        /// <summary>
        /// Main call from CallRecordServiceStrategy
        /// Each of the CallRecord concrete classes must override this method implement the logic specific to its CallRecord type.
        /// The CallRecordService will deal with uploading the recording file.
        /// </summary>
        public virtual bool Process(RecordingFileQueueItem queueItem,
            List<UniversalActivityRecord> fileRecords,
            out CallRecordBase processedCallRecord)
        {
            // The base implementation yields no record and reports false; each concrete call
            // record type supplies the real work.
            processedCallRecord = null;
            return false;
        }

        protected T CreateCallRecord<T>(RecordingFileQueueItem queueItem, byte[] fileBytes, long deviceType, long recordingFileTimeStart) where T : CallRecordBase, new()
        {
            UserInfo userInfo = _userInfoCacheService.Value;

            // If hashing throws, the checksum stays empty and the record is still built with it;
            // the error is only logged.
            string md5Checksum = "";
            try
            {
                //get the MD5Hash of the file in bytes.
                using (var md5 = MD5.Create())
                {
                    var md5Hash = md5.ComputeHash(fileBytes);
                    // BitConverter yields uppercase pairs joined by dashes, such as "9E-10-7D", so
                    // removing dashes and lowering gives the 32 lowercase hex characters of the
                    // 16-byte MD5.
                    md5Checksum = BitConverter.ToString(md5Hash).Replace("-", "").ToLower();
                }
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Problem calculating MD5 for file={queueItem.Path}. Message={e.Message}");
            }

            // The new() constraint lets each subclass create its own record type here; FileName
            // keeps only the last path segment, and the SSO user name is preferred over the plain
            // user name when present.
            var callRecord = new T
            {
                DeviceType = deviceType,
                TimeStampForCallStart = recordingFileTimeStart,
                RecordingFile = new RecordingFile
                {
                    FilePath = queueItem.Path,
                    FileName = System.IO.Path.GetFileName(queueItem.Path),
                    Md5Checksum = md5Checksum,
                },
                UserInfo = new UserInformation
                {
                    UserName = userInfo.LoginInfo.SsoUsername ?? userInfo.UserName,
                    FirmName = userInfo.LoginInfo.FirmName
                }
            };

            return callRecord;
        }

        public void Upload<T>(T callRecord, byte[] fileBytes) where T : CallRecordBase
        {
            _logService.Info($"Start local upload, filename={callRecord.RecordingFile.FileName} file size in bytes={fileBytes.Length}");

            HttpResponseMessage httpResponseMessage = null;
            try
            {
                // An empty file is neither posted nor queued for retry; it is deleted through the
                // current IO strategy, and the response stays null, so the notification later
                // reports status 500 with "Unknown Error".
                if (fileBytes.Length == 0)
                {
                    if (_recordingLocationService.GetIoStrategy().Delete(callRecord.RecordingFile.FilePath))
                    {
                        _logService.Warn($"Deleted filename={callRecord.RecordingFile.FileName} with 0 bytes.");
                    }
                }
                else
                {
                    // Result blocks until the post finishes; a failure in the post surfaces as an
                    // exception, and the catch below queues the record for retry.
                    httpResponseMessage = _callRecordHttpClient.PostAsync(callRecord, fileBytes).Result;

                    if (httpResponseMessage.IsSuccessStatusCode)
                    {
                        _logService.Info($"Local upload success, filename={callRecord.RecordingFile.FileName}");
                        // A successful post tells the retry service that the recording server can
                        // be reached.
                        _callRecordUploadRetryService.RecordingServerAvailable = true;
                    }
                    else
                    {
                        _logService.Error($"Recording upload failure to local storage for {callRecord.RecordingFile.FileName}");
                        // A non-success status stores the record JSON and file bytes so the retry
                        // service can send them again.
                        AddRecordingFileToDb(callRecord.CallRecordType, callRecord.ToJson(), fileBytes, callRecord.RecordingFile);
                    }
                }
            }
            catch (Exception e)
            {
                AddRecordingFileToDb(callRecord.CallRecordType, callRecord.ToJson(), fileBytes, callRecord.RecordingFile);
                _logService.Error(e, $"upload recoding file failed filename={callRecord.RecordingFile.FileName}");
            }

            // We want to create the notification regardless of whether the upload succeeded or not.
            // We can then make the distinction of their status on the user facing UI.
            try
            {
                // With no response (an empty file or an exception), the status becomes 500 and the
                // content "Unknown Error"; for example, a 404 response with an empty body is
                // reported as 404 with an empty string.
                string content = httpResponseMessage?.Content?.ReadAsStringAsync().Result;
                var statusCode = (int)(httpResponseMessage?.StatusCode ?? HttpStatusCode.InternalServerError);
                content = content ?? "Unknown Error";

                // The notification carries the local recording URI from the user's call analytics
                // preferences; a false result or an exception is only logged, so Upload still goes
                // on to delete activity records.
                if (!_callRecordNotificationService.AddRecordingNotification(callRecord.RecordingFile.FileName,
                        callRecord.RecordingFile.Md5Checksum, statusCode, content,
                        UserPreferenceCacheService.CallAnalytics.LocalRecordingUri).Result)
                {
                    _logService.Error($"Failed to create call record, filename={callRecord.RecordingFile.FileName}");
                }
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Failed to create call record, filename={callRecord.RecordingFile.FileName}");
            }

            // Activity records are deleted in every outcome, including an empty file or a failed
            // upload; after a failure, the retry row holds the record JSON instead.
            if (callRecord.ActivityRecords != null)
            {
                foreach (var activityRecord in callRecord.ActivityRecords)
                {
                    Delete(activityRecord.UcId, activityRecord.Ts);
                }
            }
        }

        protected List<FarEndUserInformation> GetFarEndusers(string farEndUsersJson)
        {
            // When enhanced metadata is off (0), the JSON is not parsed at all and an empty list
            // is returned.
            if (UserPreferenceCacheService.CallAnalytics.EnableEnhancedMetadata == 0)
            {
                return new List<FarEndUserInformation>();
            }

            // Each far-end user's GroupName is resolved in turn, which may mean one blocking
            // service call per group that is not yet cached.
            var farEndUsers = JsonConvert.DeserializeObject<List<FarEndUserInformation>>(farEndUsersJson);
            foreach (var farEndUser in farEndUsers)
            {
                farEndUser.GroupName = GetGroupName(farEndUser.GroupId);
            }
            return farEndUsers;
        }

        protected string GetGroupName(int groupId)
        {
            // Zero or negative ids are never looked up and map to an empty name.
            if (groupId <= 0)
                return string.Empty;

            if (_groupNamesCache.ContainsKey(groupId))
                return _groupNamesCache[groupId];

            // Without cached user info the lookup is skipped and nothing is cached, so a later
            // call, made after login, tries again.
            if (_userInfoCacheService?.Value == null)
            {
                return string.Empty;
            }
            
            // Result blocks on the async call; only the first group in the response data is used,
            // and a missing response, data or group yields an empty name.
            Group group = _invitationService.GetGroupAsync(groupId).Result?.Data?.FirstOrDefault();
            if (group == null)
            {
                return string.Empty;
            }
            // Empty names are not cached, so the same id is fetched again on its next use; a null
            // or empty name is still returned as is.
            if (!string.IsNullOrEmpty(group.GroupName))
            {
                _groupNamesCache[groupId] = group.GroupName;
            }
            return group.GroupName;
        }

        private void AddRecordingFileToDb(CallRecordType crType, string callRecordJson, byte[] fileBytes, RecordingFile recordingFile)
        {
            try
            {
                // The row is inserted only when no existing row's FileName begins with this file
                // name, since the LIKE pattern appends '%'; an existing "a.wav" blocks a new
                // "a.wav". The timestamp comes from SQLite's current time.
                var cmd = _databaseQueueManager.CreateCommand(
                    @"INSERT OR IGNORE INTO Call_Record_Upload_Retries(CrType, CallRecord, FileBytes, FileName, TimeStamp) " 
                    + "SELECT @CrType, @CallRecordJson, @fileData, @recordingFileFileName, DATETIME('NOW') " 
                    + "WHERE NOT EXISTS (SELECT 1 FROM Call_Record_Upload_Retries WHERE FileName LIKE @recordingFileFileName1 || '%')");
                
                // With no command, nothing is stored and nothing is logged.
                if (cmd != null)
                {
                    cmd.Parameters.Add("@CrType", DbType.String).Value = crType;
                    cmd.Parameters.Add("@CallRecordJson", DbType.String).Value = callRecordJson;
                    cmd.Parameters.Add("@fileData", DbType.Binary).Value = fileBytes;
                    cmd.Parameters.Add("@recordingFileFileName", DbType.String).Value = recordingFile.FileName;
                    // The query uses the file name twice, in the inserted values and in the
                    // duplicate check, so the same value is bound under two parameter names.
                    cmd.Parameters.Add("@recordingFileFileName1", DbType.String).Value = recordingFile.FileName;

                    // One affected row means the insert happened; zero means the duplicate check
                    // skipped it, and that case is logged as an error.
                    if (1 == _databaseQueueManager.ExecuteNonQuery(cmd))
                        _logService.Info($"Added to Call_Record_Upload_Retries filename={recordingFile.FileName}");
                    else
                    {
                        _logService.Error($"Unable to add to Call_Record_Upload_Retries filename={recordingFile.FileName}");
                    }
                }
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Unable to add recording file to the Call_Record_Upload_Retries database for {recordingFile.FileName}.");
            }
        }

        /// <summary>
        /// Failures are logged and swallowed so Upload can go on deleting the remaining activity
        /// records.
        /// </summary>
        public virtual void Delete(string ucId, string ts)
        {
            try
            {
                DbActivityRecordService.DeleteUar(ucId, ts);
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Unable to delete UNIVERSAL Activity record with UcId:{ucId}. and Ts {ts}");
            }
        }

        protected virtual void OnLoginCompleted(UserInfo userInfo)
        {
        }

        /// <summary>
        /// No-op hook for subclasses; the constructor subscribes nothing to it.
        /// </summary>
        protected virtual void OnShutdown(string message)
        {
        }
    }
}
