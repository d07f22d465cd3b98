/*
 * Builds call records from recording files and sends them to local recording storage. When the
 * post fails, it falls back to a retry table. Overriding types supply the per-type Process logic.
 * CreateCallRecord hashes the file bytes and adds the user details. Upload then posts the record,
 * files a reconcile notification through the notification service whatever the result, and deletes
 * the activity records the call record carries. Far-end user metadata is parsed from JSON, and
 * each user gets a group name fetched through the invitation service and memoized per instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.VoiceRecording;
using DrameNix.Common.Events;
using DrameNix.Common.Models;
using DrameNix.Common.Models.Groups;
using DrameNix.Contracts;
using QuabeVia.Components.RequestInvitation;
using Newtonsoft.Json;
using Prism.Events;
using C9Logging.Contracts;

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
        /// Maps group id to group name. Only GetGroupName fills it, only with non-empty names, and
        /// nothing here clears it, so a cached name stays for the life of the instance.
        /// </summary>
        private readonly Dictionary<int, string> _groupNamesCache;
        private readonly ICallRecordHttpClient _callRecordHttpClient;
        private readonly IRecordingLocationService _recordingLocationService;
        private readonly IInvitationService _invitationService;

        /// <summary>
        /// Overridable tag for the kind of record an implementation handles; the base returns
        /// Unknown.
        /// </summary>
        protected virtual CallRecordType CallRecordType => CallRecordType.Unknown;

        protected CallRecordService(
            //used in Derived class
            ILogService logService,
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
            // Login events reach the overridable OnLoginCompleted on a background thread, so an
            // override must not assume the UI thread.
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
        /// The default builds nothing: it clears the output and reports false, so callers get no
        /// record unless an override produces one.
        /// </summary>
        public virtual bool Process(
            RecordingFileQueueItem queueItem,
            List<UniversalActivityRecord> fileRecords,
            out CallRecordBase processedCallRecord)
        {
            processedCallRecord = null;
            return false;
        }

        /// <summary>
        /// Creates a fresh T from the queue item. The caller supplies the file bytes it has already
        /// read, the device type and the call start time.
        /// </summary>
        protected T CreateCallRecord<T>(
            RecordingFileQueueItem queueItem,
            byte[] fileBytes,
            long deviceType,
            long recordingFileTimeStart) where T : CallRecordBase, new()
        {
            // Read once up front. LoginInfo is dereferenced below, so a logged-in user is expected
            // here.
            var userInfo = _userInfoCacheService.Value;

            // Stays empty if hashing throws. The record is still built, and the empty checksum
            // travels on into the upload and the notification.
            string md5Sum = "";
            try
            {
                using (var md5 = MD5.Create())
                {
                    // Gives lowercase hex without dashes; e.g. hash bytes 0xAB 0x01 … format as
                    // "AB-01-…" and end up as "ab01…".
                    md5Sum = BitConverter.ToString(md5.ComputeHash(fileBytes)).Replace("-", "").ToLower();
                }
            }
            catch (Exception e)
            {
                _logService.Error(e, "Problem calculating MD5 for file=" + queueItem.Path + ". Message=" + e.Message);
            }


            T callRecord = new T();
            callRecord.DeviceType = deviceType;
            callRecord.TimeStampForCallStart = recordingFileTimeStart;
            callRecord.RecordingFile = new RecordingFile
            {
                FilePath = queueItem.Path,
                FileName = Path.GetFileName(queueItem.Path),
                Md5Checksum = md5Sum
            };
            // The SSO name is used when it is non-null; otherwise the plain user name is used.
            callRecord.UserInfo = new UserInformation
            {
                UserName = userInfo.LoginInfo.SsoUsername ?? userInfo.UserName,
                FirmName = userInfo.LoginInfo.FirmName
            };

            return callRecord;
        }

        /// <summary>
        /// Posts the record and bytes synchronously by blocking on the HTTP task. A success marks
        /// the recording server available for the retry service. A non-success status or any
        /// exception stores the record in the retry table instead.
        /// </summary>
        public void Upload<T>(T callRecord, byte[] fileBytes) where T : CallRecordBase
        {
            System.Net.Http.HttpResponseMessage responseMessage = null;
            
            try
            {
                _logService.Info($"Start local upload, filename={callRecord.RecordingFile.FileName} file size in bytes={fileBytes.Length}");

                // Empty recordings are never posted. The file is removed through the current IO
                // strategy, responseMessage stays null, and the notification below reports 500.
                if (fileBytes.Length == 0)
                {
                    //delete file
                    if(_recordingLocationService.GetIoStrategy().Delete(callRecord.RecordingFile.FilePath))
                    {
                        _logService.Warn("Deleted filename=" + callRecord.RecordingFile.FileName + " with 0 bytes.");
                    }
                }
                else
                {
                    // Because of the blocking .Result, an HTTP fault surfaces as an
                    // AggregateException and lands in the catch below.
                    responseMessage = _callRecordHttpClient.PostAsync(callRecord, fileBytes).Result;
                    if (responseMessage.IsSuccessStatusCode)
                    {
                        _logService.Info("Local upload success, filename=" + callRecord.RecordingFile.FileName);
                        _callRecordUploadRetryService.RecordingServerAvailable = true;
                    }
                    else
                    {
                        _logService.Error("Recording upload failure to local storage for " + callRecord.RecordingFile.FileName);
                        AddRecordingFileToDb(callRecord.CallRecordType, callRecord.ToJson(), fileBytes, callRecord.RecordingFile);
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception, including one from the post, queues the record JSON and bytes for
                // retry.
                AddRecordingFileToDb(callRecord.CallRecordType, callRecord.ToJson(), fileBytes, callRecord.RecordingFile);
                _logService.Error(e, "upload recoding file failed filename=" + callRecord.RecordingFile.FileName);
            }
            finally
            {
                // Runs for every outcome. A reconcile notification is filed with the real status
                // and body, or with 500 and "Unknown Error" when no response was received.
                try
                {
                    string responseText = responseMessage?.Content?.ReadAsStringAsync().Result;
                    // E.g. an exception thrown before the post returns leaves responseMessage
                    // null, which gives status 500.
                    int status = (int)(responseMessage == null ? System.Net.HttpStatusCode.InternalServerError : responseMessage.StatusCode);
                    
                    responseText ??= "Unknown Error";
                    // Blocks on the notification task. False means the row was not inserted or the
                    // drain that follows it did not finish.
                    if (!_callRecordNotificationService.AddRecordingNotification(callRecord.RecordingFile.FileName, callRecord.RecordingFile.Md5Checksum,
                            status, responseText,
                            UserPreferenceCacheService.CallAnalytics.LocalRecordingUri).Result)
                    {
                        _logService.Error("Failed to create call record, filename=" + callRecord.RecordingFile.FileName);
                    }
                }
                catch (Exception e)
                {
                    _logService.Error(e, "Failed to create call record, filename=" + callRecord.RecordingFile.FileName);
                }

                // Activity records are deleted whatever the upload result. Delete logs instead of
                // throwing, so one failure does not stop the rest of the loop.
                if (callRecord.ActivityRecords != null)
                {
                    foreach (ActivityRecordBase uar in callRecord.ActivityRecords)
                    {
                        Delete(uar.UcId, uar.Ts);
                    }
                }
            }
        }

        /// <summary>
        /// Returns an empty list without reading the JSON when enhanced metadata is set to 0.
        /// Otherwise each parsed user gets its group name looked up through GetGroupName.
        /// </summary>
        protected List<FarEndUserInformation> GetFarEndusers(string farEndUsersJson)
        {
            if(UserPreferenceCacheService.CallAnalytics.EnableEnhancedMetadata == 0)
            {
                return new List<FarEndUserInformation>();
            }

            var farEndUsers = JsonConvert.DeserializeObject<List<FarEndUserInformation>>(farEndUsersJson);
            foreach(var farEnduser in farEndUsers)
            {
                farEnduser.GroupName = GetGroupName(farEnduser.GroupId);
            }

            return farEndUsers;
        }

        /// <summary>
        /// Resolves a group id to its name. Ids of 0 or below, and an absent user, return empty
        /// without a lookup. A cached name is returned directly; otherwise the group is fetched
        /// synchronously. Empty names are not cached, so such ids are queried again on every call.
        /// </summary>
        protected string GetGroupName(int groupId)
        {
            if (groupId <= 0)
            {
                return string.Empty;
            }
            if(_groupNamesCache.ContainsKey(groupId))
            {
                return _groupNamesCache[groupId];
            }

            if (_userInfoCacheService?.Value == null)
            {
                return string.Empty;
            }

            // Takes the first group in the response. Any null along the chain yields a null group
            // and an empty result.
            Group group = _invitationService.GetGroupAsync(groupId, true)?.Result?.Data?.FirstOrDefault();
            if (group == null)
            {
                return string.Empty;
            }
            if (!string.IsNullOrEmpty(group.GroupName))
            {
                _groupNamesCache[groupId] = group.GroupName;
            }
            // Can return null when the group exists but its name is null.
            return group.GroupName;
        }

        /// <summary>
        /// Stores a failed upload for later retry. A row is inserted only when no existing row's
        /// FileName starts with this file name, so a recording is queued once. Failures are logged,
        /// never thrown.
        /// </summary>
        private void AddRecordingFileToDb(CallRecordType crType, string callRecordJson, byte[] fileBytes, RecordingFile recordingFile)
        {
            try
            {
                const string sql = "INSERT OR IGNORE INTO Call_Record_Upload_Retries(CrType, CallRecord, FileBytes, FileName, TimeStamp) SELECT @CrType, @CallRecordJson, @fileData, @recordingFileFileName, DATETIME('NOW') WHERE NOT EXISTS (SELECT 1 FROM Call_Record_Upload_Retries WHERE FileName LIKE @recordingFileFileName1 || '%')";

                var saveFileCommand = _databaseQueueManager.CreateCommand(sql);
                // With a null command nothing is queued and nothing is logged.
                if (saveFileCommand != null)
                {
                    saveFileCommand.Parameters.Add("@CrType", System.Data.DbType.String).Value = crType;
                    saveFileCommand.Parameters.Add("@CallRecordJson", System.Data.DbType.String).Value = callRecordJson;
                    saveFileCommand.Parameters.Add("@fileData", System.Data.DbType.Binary).Value = fileBytes;
                    saveFileCommand.Parameters.Add("@recordingFileFileName", System.Data.DbType.String).Value = recordingFile.FileName;
                    //second time is needed to check if record file exists in db already since above does not work
                    saveFileCommand.Parameters.Add("@recordingFileFileName1", System.Data.DbType.String).Value = recordingFile.FileName;

                    // One affected row means the insert happened. Zero means a matching row
                    // already existed, and that case is logged as an error.
                    if (1 == _databaseQueueManager.ExecuteNonQuery(saveFileCommand))
                    {
                        _logService.Info("Added to Call_Record_Upload_Retries filename=" + recordingFile.FileName);
                    }
                    else
                    {
                        _logService.Error("Unable to add to Call_Record_Upload_Retries filename=" + recordingFile.FileName);
                    }
                }
            }
            catch (Exception e)
            {
                _logService.Error(e, "Unable to add recording file to the Call_Record_Upload_Retries database for " + recordingFile.FileName + ".");
            }
        }

        /// <summary>
        /// Removes one universal activity record by its id and timestamp pair. Errors are only
        /// logged, so callers looping over many records keep going.
        /// </summary>
        public virtual void Delete(string ucId, string ts)
        {
            try
            {
                DbActivityRecordService.DeleteUar(ucId, ts);
            }
            catch(Exception ex)
            {
                _logService.Error(ex, "Unable to delete UNIVERSAL Activity record with UcId:" + ucId + ". and Ts " + ts);
            }
        }

        /// <summary>
        /// Hook called on each LoginCompleted event from a background thread; empty in this class.
        /// </summary>
        protected virtual void OnLoginCompleted(UserInfo userInfo)
        {

        }

        /// <summary>
        /// Empty hook for overriding types.
        /// </summary>
        protected virtual void OnShutdown(string message)
        {

        }
    }
}
