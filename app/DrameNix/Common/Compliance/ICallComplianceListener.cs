/*
 * Callback that receives a compliance activity record when one is created.
 */
namespace DrameNix.Common.Compliance
{
    public interface ICallComplianceListener
    {
        void OnActivityRecordCreated<TRequest, TState>(IComplianceActivityRecord<TRequest, TState> record)
            where TRequest : IComplianceRequest<TState>;
    }
}
