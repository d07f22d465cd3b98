/*
 * Reconciles a recording file with an event and a log message. Storage defaults to Unknown and
 * each duration to zero, and the storage type is written with its full DrariRia.Dto name.
 */
using DrariRia.Dto;
using DrameNix.Common.Models;
using System.Threading.Tasks;

namespace DrameNix.Common
{
    public interface ICallRecordReconciliationService
    {
        Task<StatusResponse<CallRecordingReconciliationMessage>> Reconcile(Event eventName, string logMessage, string recordingFileName, DrariRia.Dto.RecordingStorage recordingStorage = DrariRia.Dto.RecordingStorage.Unknown, long playbackDuration = 0, long transmittedSpeechDuration = 0, long receivedSpeechDuration = 0);
    }
}
