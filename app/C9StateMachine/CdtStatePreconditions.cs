// Stands in for the record CdtStatePreconditions, which no part holds: the input of the CDT state
// machines Zero to Four, built by the SO parsing services from the previous state and eighteen flags
// (PreviousState first, then the flags in alphabetical order, as in the other precondition records).
// The tables read its fields under the names they were written with: dm..ef (Zero, Two, Four),
// the names below for One and Three (fed as said there), and the flag groups of CdtStateComparer.
using System;
using Microsoft.FSharp.Core;
using PreconditionComparison;

namespace C9StateMachine
{
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class CdtStatePreconditions : IEquatable<CdtStatePreconditions>, IComparable<CdtStatePreconditions>, IComparable
    {
        internal readonly CdtState dm;
        internal readonly bool dn, dp, dq, dr, ds, dt, du, dv, dw, dx, dy, dz, ea, eb, ec, ed, ee, ef;

        public CdtStatePreconditions(CdtState previousState, bool allActivePeerNormalHold, bool conCh, bool gwActive, bool gwChannel, bool gwConnected, bool gwMicOn, bool hasFarEnd, bool inConf, bool inConfLeg1, bool inConfLeg2, bool isSupervisor, bool meConfHold, bool meTransferHold, bool peerConfHold, bool peerMicOn, bool peerTransferHold, bool selfHold, bool selfMicOn)
        {
            dm = previousState;
            dn = allActivePeerNormalHold;
            dp = conCh;
            dq = gwActive;
            dr = gwChannel;
            ds = gwConnected;
            dt = gwMicOn;
            du = hasFarEnd;
            dv = inConf;
            dw = inConfLeg1;
            dx = inConfLeg2;
            dy = isSupervisor;
            dz = meConfHold;
            ea = meTransferHold;
            eb = peerConfHold;
            ec = peerMicOn;
            ed = peerTransferHold;
            ee = selfHold;
            ef = selfMicOn;
        }

        public CdtState PreviousState => dm;
        public bool ConCh => dp;
        public bool GwChannel => dr;
        public bool GwConnected => ds;
        public bool HasFarEnd => du;
        public bool SelfMicOn => ef;

        // The flag groups of CdtStateComparer: the first flag, then the other seventeen in order.
        internal bool baseValue => dn;
        internal bool lowerFlag1 => dp;
        internal bool lowerFlag2 => dq;
        internal bool lowerFlag3 => dr;
        internal bool lowerFlag4 => ds;
        internal bool upperFlag1 => dt;
        internal bool upperFlag2 => du;
        internal bool upperFlag3 => dv;
        internal bool upperFlag4 => dw;
        internal bool midFlag1 => dx;
        internal bool midFlag2 => dy;
        internal bool midFlag3 => dz;
        internal bool midFlag4 => ea;
        internal bool tailFlag1 => eb;
        internal bool tailFlag2 => ec;
        internal bool tailFlag3 => ed;
        internal bool tailFlag4 => ee;
        internal bool tailFlag5 => ef;

        // The names CdtStateMachineOne (Leg1Supervisor) reads, each fed the flag that One's own
        // branches take it for: the user's own conference hold turns AllBusy to IConferenceHold
        // (transfer_active), the user's transfer hold keeps ITransferHold (conference_invalid), the
        // self hold gives IHold (holdconf_pending), the self mic AllBusy (logged_on), and no far end
        // Offline with AutoDrop (device_online; accepting_consult and in_conference too). The
        // gateway channel is peer_ringing, the gateway active on leg 1 or one of its leg twos
        // (gwActive) call_present, the peer hold is_conference and the peer's mic peer_active. So
        // fed, One's rows that hand the line back to Normal give Zero's change for the same SO
        // (One 45 = Zero 93, 46 = 94, 14 = 151, 32 = 140), and One keeps the conference holds and
        // the transfer holds with no peer talking or held that Zero hands it (rows 171 and 173).
        internal CdtState cs_state => dm;
        internal bool is_conference => dn;
        internal bool peer_ringing => dr;
        internal bool device_online => du;
        internal bool accepting_consult => du;
        internal bool in_conference => du;
        internal bool call_present => dq;
        internal bool transfer_active => dz;
        internal bool conference_invalid => ea;
        internal bool peer_active => ec;
        internal bool holdconf_pending => ee;
        internal bool logged_on => ef;

        // The names CdtStateMachineThree (Leg1Peer) reads: the previous state, the peer hold, the
        // gateway channel, the far end, the gateway mic, leg 1 of the conference, the peer's
        // conference hold, the peer's mic, the peer's transfer hold, the user's hold and mic.
        internal CdtState Trigger => dm;
        internal bool PeerHeld => dn;
        internal bool PeerConnected => dr;
        internal bool LineConnected => du;
        internal bool AgentConnected => dt;
        internal bool UserConnected => dw;
        internal bool Conference => eb;
        internal bool PeerAvailable => ec;
        internal bool Transfer => ed;
        internal bool LocalHold => ee;
        internal bool MediaActive => ef;

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<CdtStatePreconditions, string>, Unit, string, string, CdtStatePreconditions>("%+A")).Invoke(this);
        }

        public int CompareTo(CdtStatePreconditions obj)
        {
            if (obj == null)
            {
                return 1;
            }
            int num = dm.CompareTo(obj.dm);
            if (num != 0)
            {
                return num;
            }
            num = (dn ? 1 : 0) - (obj.dn ? 1 : 0);
            return num != 0 ? num : CdtStateComparer.CompareLowerFlags(this, obj, null);
        }

        public int CompareTo(object obj)
        {
            return CompareTo((CdtStatePreconditions)obj);
        }

        public bool Equals(CdtStatePreconditions obj)
        {
            return obj != null && dm.Equals(obj.dm) && CdtStateComparer.LowerFlagsEqual(this, obj, null);
        }

        public override bool Equals(object obj)
        {
            return obj is CdtStatePreconditions other && Equals(other);
        }

        public override int GetHashCode()
        {
            int num = dm.GetHashCode();
            foreach (bool flag in new[] { dn, dp, dq, dr, ds, dt, du, dv, dw, dx, dy, dz, ea, eb, ec, ed, ee, ef })
            {
                num = -1640531527 + (flag ? 1 : 0) + ((num << 6) + (num >> 2));
            }
            return num;
        }
    }
}
