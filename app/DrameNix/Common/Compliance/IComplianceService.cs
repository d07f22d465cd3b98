/*
 * Compliance service that processes typed requests and handles log on.
 */
namespace DrameNix.Common.Compliance
{
    public interface IComplianceService<TRequest, TState> where TRequest : IComplianceRequest<TState>
    {
        void Process(TRequest request);
        void LogOn();
    }
}
