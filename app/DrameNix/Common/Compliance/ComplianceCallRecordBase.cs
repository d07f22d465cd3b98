/*
 * Base class for one compliance call record, which collects the activity records and recording
 * details for a parent call. The audio device, time stamp, OpusVad and recorded flag are taken
 * from the request at construction. Subclasses decide how requests are processed and when a record
 * is force-terminated. AddActivityRecord is the shared way to store an activity record, and it
 * also reports that record to the request's listener.
 */
using System.Collections.Generic;
using System.Linq;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;

namespace DrameNix.Common.Compliance
{
    public abstract class ComplianceCallRecordBase<TRequest, TState> : IComplianceCallRecord<TRequest, TState>
        where TRequest : IComplianceRequest<TState>
    {
        protected ComplianceCallRecordBase(IComplianceCall<TRequest, TState> parentCall, IComplianceRequest<TState> request, string timeStamp)
        {
            ActivityRecords = new List<IComplianceActivityRecord<TRequest, TState>>();
            ParentCall = parentCall;
            Device = request.SelfActiveAudioDevice;
            TimeStamp = timeStamp;
            OpusVad = request.OpusVad;
            IsRecorded = request.IsRecorded;
        }

        public IList<IComplianceActivityRecord<TRequest, TState>> ActivityRecords { get; }
        public AudioDeviceTarget Device { get; }
        public string RecordingFile { get; protected set; }
        public RecordingChannelizedMode RecordingChannelizedMode { get; protected set; }
        public bool IsRecorded { get; protected set; }
        public string TimeStamp { get; }
        public bool OpusVad { get; }
        public IComplianceCall<TRequest, TState> ParentCall { get; }
        public bool IsEnded { get; protected set; }

        public abstract bool Process(TRequest request, ComplianceCallTerminationResult<TRequest, TState> callTerminationResult, ComplianceCallRecordTerminationResult<TRequest, TState> crTerminationResult);
        public abstract ComplianceForceTerminationReason ShouldForceTerminate(TRequest request);
        public abstract ComplianceCallRecordTerminationResult<TRequest, TState> ForceTerminate(TRequest request, ComplianceForceTerminationReason terminationReason);
        
        protected virtual void AddActivityRecord(TRequest request, IComplianceActivityRecord<TRequest, TState> activityRecord)
        {
            // The recording file name and mode come from the first request that carries a
            // non-empty file name and are kept from then on. IsRecorded, first set in the
            // constructor, is refreshed at the same moment. This step runs even when
            // activityRecord is null.
            if (string.IsNullOrEmpty(RecordingFile) && !string.IsNullOrEmpty(request.RecordingFileName))
            {
                RecordingChannelizedMode = request.RecordingChannelizedMode;
                RecordingFile = request.RecordingFileName;
                IsRecorded = request.IsRecorded;
            }

            // A null activity record is ignored. Otherwise it is stored before the listener is
            // called, so the list already holds it during the callback.
            if (activityRecord != null)
            {
                ActivityRecords.Add(activityRecord);
                request.Listener.OnActivityRecordCreated(activityRecord);
            }
        }
        
        /// <summary>
        /// Returns true when both lists have the same length and every previous session has a
        /// current one with the same Unamef and Mic, ignoring case. Entries are not paired one to
        /// one: previous [A, A] and current [A, B] give true, because both A entries match the
        /// single A.
        /// </summary>
        protected bool AreSessionListsSameWithSameMicsOn(IList<Session> previous, IList<Session> current)
        {
            return previous.Count == current.Count &&
                   previous.All(p => current.Any(c =>
                       string.Equals(c.Unamef, p.Unamef, System.StringComparison.InvariantCultureIgnoreCase) &&
                       string.Equals(c.Mic, p.Mic, System.StringComparison.InvariantCultureIgnoreCase)));
        }
    }
}
