/*
 * Base class for compliance activity records. It holds the parent call record, the request that
 * produced the record, type and event strings, server timing values and two values taken from the
 * request at construction. Subclasses supply ToArString, which ToString also returns, so the text
 * form is defined in one place.
 */
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.Models;

namespace DrameNix.Common.Compliance
{
    public abstract class ComplianceActivityRecordBase<TRequest, TState> : IComplianceActivityRecord<TRequest, TState>
        where TRequest : IComplianceRequest<TState>
    {
        public TRequest Request { get; }
        public string Cr { get; }
        public string CrEvent { get; }
        public string TimeStampNow { get; }
        public long ServerTimeEpochMs { get; }
        public long ServerRoundtripMs { get; }
        public bool OpusVad { get; }
        public CallRecordType CrType { get; }
        public string ArType { get; }
        /// <summary>
        /// The source is fixed for every record built on this base and does not come from the
        /// request.
        /// </summary>
        public string ArSource => "c9client";
        public DeviceFailureFlag DeviceFailureFlag { get; }
        public IComplianceCallRecord<TRequest, TState> ParentCallRecord { get; }

        protected ComplianceActivityRecordBase(IComplianceCallRecord<TRequest, TState> parentCallRecord, TRequest request, CallRecordType crType,
            string arType, string cr, string crEvent, string timeStampNow, long serverTimeEpoch, long serverRoundtrip)
        {
            ParentCallRecord = parentCallRecord;
            CrType = crType;
            ArType = arType;
            Cr = cr;
            CrEvent = crEvent;
            TimeStampNow = timeStampNow;
            ServerTimeEpochMs = serverTimeEpoch;
            ServerRoundtripMs = serverRoundtrip;
            // OpusVad is a bool snapshot of the request's value at construction. DeviceFailureFlag
            // is read through request.CurrentSocketObject, so both the request and its socket
            // object must be non-null when a record is built.
            OpusVad = request.OpusVad;
            DeviceFailureFlag = request.CurrentSocketObject.DeviceFailureFlag;
            Request = request;
        }
        
        public abstract string ToArString();
        public override string ToString()
        {
            return ToArString();
        }
    }
}
