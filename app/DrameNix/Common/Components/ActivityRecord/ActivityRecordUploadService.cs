/*
 * Uploads a set of activity record notes to a given URL in one post. The notes are serialized to a
 * JSON array, and the checksum of that text is sent along with the notes, the type and the storage
 * mode. The result is Success only for status 200 with the checksum echoed in the status message.
 * Any other status is classed by IsTransient as transient or permanent, and an exception is logged
 * with the payload and reported as transient.
 */
using DrameNix.Common.Components.Checksum;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using C9Logging.Contracts;

namespace DrameNix.Common.Components.ActivityRecord
{
    public class ActivityRecordUploadService : IActivityRecordUploadService
    {
        private readonly IChecksumService _checksumService;
        private readonly IRestCallService _restCallService;
        private readonly ILogService _logService;

        public ActivityRecordUploadService(IChecksumService checksumService, IRestCallService restCallService,  ILogService logService)
        {
            _checksumService = checksumService;
            _restCallService = restCallService;
            _logService = logService;
        }

        public async Task<CallRecordUploadResult> UploadActivityRecords(string url, string arType, IEnumerable<string> arNotes, RecordingStorage recordingStorage)
        {
            var notes = JsonConvert.SerializeObject(arNotes);
            // The checksum is taken over the serialized JSON text, the same string that is sent as
            // notes.
            var md5Sum = _checksumService.ComputeChecksum(notes);
            var postData = new Dictionary<string, string>
            {
                { "checksum" , md5Sum },
                { "notes" , notes },
                { "artype" , arType },
                { "recordingStorage", recordingStorage.ToString() }
            };

            try
            {
                var response = await _restCallService.PostAsyncCustom<string>(postData, "Error on Deserializing result from activity record upload service", url, null, MessageHeaderType.ActivityRecord);
                // The echo is read from StatusMsg, not from the data items.
                var success = response.Status == 200 && md5Sum.Equals(response.StatusMsg);

                // Success is checked first, so IsTransient only classes responses that failed.
                return success ? CallRecordUploadResult.Success : response.Status.IsTransient() ? CallRecordUploadResult.FailTransient : CallRecordUploadResult.FailPermanent;
            }
            catch (Exception e)
            {
                new LogEventBuilder(_logService)
                    .Message("Exception occured during upload of Activity Records.")
                    .Property("ArType", arType)
                    .Property("Notes", notes)
                    .Property("RecordingStorage", recordingStorage.ToString())
                    .Exception(e)
                    .Error();

                // Treating exceptions as transient lets the caller try the same upload again.
                return CallRecordUploadResult.FailTransient;
            }
        }
    }
}
