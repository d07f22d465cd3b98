/*
 * Compliance call keyed by reference number and ids, holding its call records. A caller can ask
 * ShouldForceTerminate for a reason, pass that reason to ForceTerminate, and hand the returned
 * termination result to Process, because each return type matches the next call's parameter.
 */
using System.Collections.Generic;

namespace DrameNix.Common.Compliance
{
    public interface IComplianceCall<TRequest, TState> where TRequest : IComplianceRequest<TState>
    {
        string C9ReferenceNumber { get; }
        string Ucid { get; }
        bool IsEnded { get; }
        string VcId { get; }
        string VcInst { get; }
        string UsID { get; }
        string Ver { get; }
        bool OpusVad { get; }

        IList<IComplianceCallRecord<TRequest, TState>> ComplianceCallRecords { get; }

        ComplianceForceTerminationReason ShouldForceTerminate(TRequest request);

        ComplianceCallTerminationResult<TRequest, TState> ForceTerminate(TRequest request, ComplianceForceTerminationReason reason);

        void Process(TRequest request, ComplianceCallTerminationResult<TRequest, TState> callTerminationResult);
    }
}
