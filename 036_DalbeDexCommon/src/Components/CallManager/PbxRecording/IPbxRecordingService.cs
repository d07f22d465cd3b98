/*
 * Controls per-call recording: starts, stops or toggles activity recording, resets file counters
 * and rotates recording files.
 */
namespace DalbeDex.Common.Components.CallManager.PbxRecording
{
  public interface IPbxRecordingService
  {
    void SendStartActivityRecord(CallModel callModel);
    void SendStopActivityRecord(CallModel callModel);
    void ResetFileCounter(CallModel callModel);
    void Setup();
    void SendToggleActivityRecord(CallModel callModel, bool isStop);
    void RotateRecordingFile(CallModel callModel, string recordingFile);
  }
}
