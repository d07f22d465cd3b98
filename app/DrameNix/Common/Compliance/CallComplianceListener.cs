/*
 * Forwards each newly created compliance activity record to the activity record string service,
 * passing the record's type fields and text form along with values read from its request and
 * parent call.
 */
using DrameNix.Common.Components.ActivityRecord;
using QuabeVia.Components.DialBoard.Button;

namespace DrameNix.Common.Compliance
{
    public class CallComplianceListener : ICallComplianceListener
    {
        private readonly IActivityRecordStringService _dbActivityRecordStringService;

        public CallComplianceListener(IActivityRecordStringService dbActivityRecordStringService)
        {
            _dbActivityRecordStringService = dbActivityRecordStringService;
        }
        
        public void OnActivityRecordCreated<TRequest, TState>(IComplianceActivityRecord<TRequest, TState> record) 
            where TRequest : IComplianceRequest<TState>
        {
            // The record's own ToArString output is passed next to its separate type fields, and
            // one argument is passed as null. The values after the reference number are read
            // through record.Request at the moment the listener runs, so the request's socket
            // object and session must be non-null here.
            _dbActivityRecordStringService.Add(record.Request.UserName, record.CrType, record.ArType, record.ArSource, record.ToArString(),
                record.ParentCallRecord.ParentCall.C9ReferenceNumber,
                record.Request.CurrentSocketObject.EndUsersAr(record.Request.MeCurrentSession), 
                record.Request.MeCurrentSession.Gid, 
                record.Request.ButtonLabel, 
                null,
                record.Request.CurrentSocketObject.SocketObjectRecorder);
        }
    }
}
