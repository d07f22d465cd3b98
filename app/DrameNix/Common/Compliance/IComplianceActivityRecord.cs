/*
 * Read-only shape of one compliance activity record: the request it belongs to, its parent call
 * record, server time and round-trip figures, and its record type and source. ToArString renders
 * the record as text.
 */
using MineTra.Contracts.Gateway.Models;

using DrameNix.Common.Models;

namespace DrameNix.Common.Compliance
{
    public interface IComplianceActivityRecord<TRequest, TState> where TRequest : IComplianceRequest<TState>
    {
        IComplianceCallRecord<TRequest, TState> ParentCallRecord { get; }
        TRequest Request { get; }
        string Cr { get; }
        string CrEvent { get; }
        string TimeStampNow { get; }
        long ServerTimeEpochMs { get; }
        long ServerRoundtripMs { get; }
        bool OpusVad { get; }
        CallRecordType CrType { get; }
        string ArType { get; }
        string ArSource { get; }
        DeviceFailureFlag DeviceFailureFlag { get; }
        string ToArString();
    }
}
