/*
 * Base class for one compliance call, which owns an ordered list of call records and drives them
 * one request at a time. Process looks at the newest record. If there is none or it has ended, it
 * asks the subclass whether to start a new one; otherwise it asks that record whether it must be
 * force-terminated, and may replace it. The record that remains then processes the request, and
 * its return value becomes the call's IsEnded. ForceTerminate ends the call and passes the
 * termination on to the latest record only.
 */
using System.Collections.Generic;
using System.Linq;

namespace DrameNix.Common.Compliance
{
    public abstract class ComplianceCallBase<TRequest, TState> : IComplianceCall<TRequest, TState>
        where TRequest : IComplianceRequest<TState>
    {
        protected ComplianceCallBase(string ucid, string vcid, string vcInst, string usid, string ver, bool opusVad, string c9ReferenceNumber)
        {
            // Starts empty and Process appends to it in order. Both Process and ForceTerminate
            // treat the last entry as the current record.
            ComplianceCallRecords = new List<IComplianceCallRecord<TRequest, TState>>();
            Ucid = ucid;
            VcId = vcid;
            VcInst = vcInst;
            UsID = usid;
            Ver = ver;
            OpusVad = opusVad;
            C9ReferenceNumber = c9ReferenceNumber;
        }

        public string C9ReferenceNumber { get; }
        
        /// <summary>
        /// Ucid has a public setter. CreateCallRecord reads its value at the moment a record is
        /// created, when it sends the UI call id to the gateway.
        /// </summary>
        public string Ucid { get; set; }
        
        public bool IsEnded { get; protected set; }
        public string VcId { get; }
        public string VcInst { get; }
        public string UsID { get; }
        public string Ver { get; }
        public bool OpusVad { get; }
        
        public IList<IComplianceCallRecord<TRequest, TState>> ComplianceCallRecords { get; set; }

        public abstract ComplianceForceTerminationReason ShouldForceTerminate(TRequest request);

        public virtual ComplianceCallTerminationResult<TRequest,TState> ForceTerminate(TRequest request,
            ComplianceForceTerminationReason reason)
        {
            // IsEnded is set before any record is touched, so the call counts as ended even when
            // it has no call records.
            IsEnded = true;
            var terminationResult = new ComplianceCallTerminationResult<TRequest, TState>
            {
                TerminationReason = reason,
                TerminatedCall = this
            };
            
            // Only the newest record is force-terminated, and earlier records are left as they
            // are. With an empty list, CallRecordTerminationResult is not set.
            var callRecord = ComplianceCallRecords.LastOrDefault();
            if (callRecord != null)
            {
                terminationResult.CallRecordTerminationResult = callRecord.ForceTerminate(request, reason);
            }

            // Only the logging-off reason marks the whole process complete; no other reason sets
            // CompleteProcess here.
            if (reason == ComplianceForceTerminationReason.TerminateAsLoggingOff)
            {
                terminationResult.CompleteProcess = true;
            }
            
            return terminationResult;
        }

        protected abstract IComplianceCallRecord<TRequest, TState> CreateCallRecord(TRequest request, string timeStamp);

        /// <summary>
        /// The order matters. The unique time stamp is generated first, the subclass builds the
        /// record with it, and then the gateway receives the reference number, Ucid and that same
        /// time stamp. The record is not added to the list here; Process does that.
        /// </summary>
        protected IComplianceCallRecord<TRequest, TState> CreateCallRecord(TRequest request)
        {
            var timeStamp = request.RefreshLoginService.GenerateUniqueTimeStampString();
            var newCallRecord = CreateCallRecord(request, timeStamp);
            request.GatewayService.SetUiCallId(request.C9ReferenceNumber, Ucid, timeStamp);
            return newCallRecord;
        }

        public void Process(TRequest request, ComplianceCallTerminationResult<TRequest, TState> callTerminationResult)
        {
            IComplianceCallRecord<TRequest, TState> crLogger = ComplianceCallRecords.LastOrDefault();
            ComplianceCallRecordTerminationResult<TRequest, TState> callRecordTerminationResult = null;

            // With no record, or only an ended one, there is nothing to pass the request to. If no
            // new record is wanted, the call can still end through ShouldEndCall, which returns
            // false in this base, and the request is dropped.
            if (crLogger == null || crLogger.IsEnded)
            {
                if (!ShouldCreateCallRecord(request))
                {
                    if (!IsEnded && ShouldEndCall(request))
                        IsEnded = true;
                    return;
                }

                crLogger = CreateCallRecord(request);
                ComplianceCallRecords.Add(crLogger);
            }
            else
            {
                // A live record can be closed by the incoming request itself. If the termination
                // result asks to complete the process, processing stops. Otherwise a new record
                // starts only when the reason or the subclass allows it, and the request then goes
                // to that new record.
                var forceTerminationReason = crLogger.ShouldForceTerminate(request);
                if (forceTerminationReason != ComplianceForceTerminationReason.None)
                {
                    callRecordTerminationResult = crLogger.ForceTerminate(request, forceTerminationReason);
                    if (callRecordTerminationResult.CompleteProcess)
                        return;
                    
                    //If we do not need to create a new call record, then we can exit the process loop
                    if (!ShouldCreateCallRecord(request, callRecordTerminationResult.TerminationReason))
                        return;
                    
                    crLogger = CreateCallRecord(request);
                    ComplianceCallRecords.Add(crLogger);
                }
            }
            
            // callRecordTerminationResult is null unless the previous record was force-terminated
            // earlier in this same call to Process. In that case it is handed to the record that
            // replaced it.
            IsEnded = crLogger.Process(request, callTerminationResult, callRecordTerminationResult);
        }

        protected abstract bool ShouldCreateCallRecord(TRequest request);

        protected virtual bool ShouldEndCall(TRequest request)
        {
            return false;
        }

        /// <summary>
        /// Disconnected, CallPlacedByMe and EsConnected always open a new record. Any other reason,
        /// including None, falls back to the subclass rule.
        /// </summary>
        protected bool ShouldCreateCallRecord(TRequest request, ComplianceForceTerminationReason terminationReason)
        {
            switch (terminationReason)
            {
                case ComplianceForceTerminationReason.Disconnected:
                case ComplianceForceTerminationReason.CallPlacedByMe:
                case ComplianceForceTerminationReason.EsConnected:
                    return true;
            }
            return ShouldCreateCallRecord(request);
        }
    }
}
