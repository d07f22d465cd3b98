/*
 * Reports call-recording reconciliation events to the server as protobuf messages. Reconcile
 * builds the message with MapToCallRecordingReconciliationMessage. That method stamps the firm id
 * and username from the user info cache, a fixed client source and the current UTC time. Reconcile
 * then posts the message with a "reconciliation" cmd parameter and a Syslog header type. Any
 * exception is logged and swallowed, so callers receive null instead of an exception.
 */
using C9Logging.Contracts;
using DrariRia.Dto;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Models;
using Google.Protobuf.WellKnownTypes;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DrameNix.Common.Components.MediaLogUpload
{
    public class CallRecordReconciliationService : ICallRecordReconciliationService
    {
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IProtobufService _protobufService;
        private readonly ILogService _logService;

        /// <summary>
        /// Empty string when no user is cached.
        /// </summary>
        private string Username => _userInfoCacheService.Value != null ? _userInfoCacheService.Value.UserName : string.Empty;
        /// <summary>
        /// Falls back to 0 when no user is cached.
        /// </summary>
        private long FirmId => _userInfoCacheService.Value?.LoginInfo.FirmId ?? 0;
        private Source Source => Source.Client;

        public CallRecordReconciliationService(IUserInfoCacheService userInfoCacheService, 
            IUserPreferenceCacheService userPreferenceCacheService, IProtobufService protobufService, ILogService logService)
        {
            _userInfoCacheService = userInfoCacheService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _protobufService = protobufService;
            _logService = logService;
        }
        /// <summary>
        /// Returns the server's response, or null if building or posting the message threw.
        /// </summary>
        public async Task<StatusResponse<CallRecordingReconciliationMessage>> Reconcile(Event eventName, string logMessage, string recordingFileName, 
            DrariRia.Dto.RecordingStorage recordingStorage = DrariRia.Dto.RecordingStorage.Unknown, long playbackDuration = 0, long transmittedSpeechDuration = 0, long receivedSpeechDuration = 0)
        {
            StatusResponse<CallRecordingReconciliationMessage> response = null;

            try
            {
                var logParameter = new Dictionary<string, string>
                {
                    { "cmd", "reconciliation" }
                };

                // The message is built here, at send time, so its Timestamp marks the moment of
                // the post.
                response = await _protobufService.PostAsync<CallRecordingReconciliationMessage>(logParameter, MapToCallRecordingReconciliationMessage(eventName, recordingFileName, 
                    recordingStorage, playbackDuration, transmittedSpeechDuration, receivedSpeechDuration),
                    "Call Recording Reconciliation failed serialisation", true, null, false, false, null, null, null, Core.MessageHeaderType.Syslog);

                // Logged only after the post returns without throwing. logMessage appears only in
                // this log line and is not sent in the message.
                _logService.Info($"CallRecordReconciliation, LogMessage: {logMessage}", default(Loggers));
            }
            catch (Exception ex)
            {
                // Swallowed so a failed report never breaks the caller. response keeps its null.
                _logService.Error(ex, "CallRecordReconciliation failed");
            }

            return response;
        }

        /// <summary>
        /// Public, so a message can be built without sending it. Omitted arguments default to
        /// RecordingStorage.Unknown and durations of 0.
        /// </summary>
        public CallRecordingReconciliationMessage MapToCallRecordingReconciliationMessage(Event eventName, string recordingFileName, 
            DrariRia.Dto.RecordingStorage recordingStorage = DrariRia.Dto.RecordingStorage.Unknown, long playbackDuration = 0, long transmittedSpeechDuration = 0, long receivedSpeechDuration = 0)
        {
            // Timestamp wraps DateTime.UtcNow in a DateTimeOffset with zero offset before
            // converting it to a protobuf Timestamp.
            return new CallRecordingReconciliationMessage()
            {
                FirmId = FirmId,
                Username = Username,
                Source = Source,
                EventName = eventName,
                RecordingStorage = recordingStorage,
                RecordingFileName = recordingFileName,
                PlaybackDuration = playbackDuration,
                ReceivedSpeechDuration = receivedSpeechDuration,
                TransmittedSpeechDuration = transmittedSpeechDuration,
                Timestamp = Timestamp.FromDateTimeOffset(new DateTimeOffset(DateTime.UtcNow)),
            };
        }
    }
}
