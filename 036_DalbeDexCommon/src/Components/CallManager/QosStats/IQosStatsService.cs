/*
 * Collects a call's QoS statistics between start and stop and returns them as text.
 */
namespace DalbeDex.Common.Components.CallManager.QosStats
{
  public interface IQosStatsService
  { 
    void StartGatheringStats(CallModel callModel);
    void StopGatheringStats(CallModel callModel);
    string FetchStats(CallModel callModel);
  }
}
