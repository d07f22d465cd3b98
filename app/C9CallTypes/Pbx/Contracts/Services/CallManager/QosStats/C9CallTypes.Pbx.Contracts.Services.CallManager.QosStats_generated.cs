/*
 * Declares per-call statistics gathering: start and stop it for a call model, and fetch the
 * results as a string.
 */
namespace C9CallTypes.Pbx.Contracts.Services.CallManager.QosStats
{
    using C9CallTypes.Pbx.Contracts.Services.CallManager;


    public partial interface IQosStatsService
    {
        void StartGatheringStats(ICallModel callModel);
        void StopGatheringStats(ICallModel callModel);

        string FetchStats(ICallModel callModel);
    }
}
