// Stands in for the record CdtStatePreconditions, which no part holds: the input of the CDT state
// machines Zero to Four, built by the SO parsing services from the previous state and eighteen flags
// (PreviousState first, then the flags in alphabetical order, as in the other precondition records).
// The tables read its fields (Zero, Two, Four), the names below for One and Three (fed as said
// there), and the flag groups of CdtStateComparer.
using System;
using Microsoft.FSharp.Core;
using PreconditionComparison;

namespace C9StateMachine
{
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class CdtStatePreconditions : IEquatable<CdtStatePreconditions>, IComparable<CdtStatePreconditions>, IComparable
    {
        internal readonly CdtState previousState;
        internal readonly bool allActivePeerNormalHold, conCh, gwActive, gwChannel, gwConnected, gwMicOn, hasFarEnd, inConf, inConfLeg1, inConfLeg2, isSupervisor, meConfHold, meTransferHold, peerConfHold, peerMicOn, peerTransferHold, selfHold, selfMicOn;

        public CdtStatePreconditions(CdtState previousState, bool allActivePeerNormalHold, bool conCh, bool gwActive, bool gwChannel, bool gwConnected, bool gwMicOn, bool hasFarEnd, bool inConf, bool inConfLeg1, bool inConfLeg2, bool isSupervisor, bool meConfHold, bool meTransferHold, bool peerConfHold, bool peerMicOn, bool peerTransferHold, bool selfHold, bool selfMicOn)
        {
            this.previousState = previousState;
            this.allActivePeerNormalHold = allActivePeerNormalHold;
            this.conCh = conCh;
            this.gwActive = gwActive;
            this.gwChannel = gwChannel;
            this.gwConnected = gwConnected;
            this.gwMicOn = gwMicOn;
            this.hasFarEnd = hasFarEnd;
            this.inConf = inConf;
            this.inConfLeg1 = inConfLeg1;
            this.inConfLeg2 = inConfLeg2;
            this.isSupervisor = isSupervisor;
            this.meConfHold = meConfHold;
            this.meTransferHold = meTransferHold;
            this.peerConfHold = peerConfHold;
            this.peerMicOn = peerMicOn;
            this.peerTransferHold = peerTransferHold;
            this.selfHold = selfHold;
            this.selfMicOn = selfMicOn;
        }

        public CdtState PreviousState => previousState;
        public bool ConCh => conCh;
        public bool GwChannel => gwChannel;
        public bool GwConnected => gwConnected;
        public bool HasFarEnd => hasFarEnd;
        public bool SelfMicOn => selfMicOn;

        // The flag groups of CdtStateComparer: the first flag, then the other seventeen in order.
        internal bool baseValue => allActivePeerNormalHold;
        internal bool lowerFlag1 => conCh;
        internal bool lowerFlag2 => gwActive;
        internal bool lowerFlag3 => gwChannel;
        internal bool lowerFlag4 => gwConnected;
        internal bool upperFlag1 => gwMicOn;
        internal bool upperFlag2 => hasFarEnd;
        internal bool upperFlag3 => inConf;
        internal bool upperFlag4 => inConfLeg1;
        internal bool midFlag1 => inConfLeg2;
        internal bool midFlag2 => isSupervisor;
        internal bool midFlag3 => meConfHold;
        internal bool midFlag4 => meTransferHold;
        internal bool tailFlag1 => peerConfHold;
        internal bool tailFlag2 => peerMicOn;
        internal bool tailFlag3 => peerTransferHold;
        internal bool tailFlag4 => selfHold;
        internal bool tailFlag5 => selfMicOn;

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
        internal CdtState cs_state => previousState;
        internal bool is_conference => allActivePeerNormalHold;
        internal bool peer_ringing => gwChannel;
        internal bool device_online => hasFarEnd;
        internal bool accepting_consult => hasFarEnd;
        internal bool in_conference => hasFarEnd;
        internal bool call_present => gwActive;
        internal bool transfer_active => meConfHold;
        internal bool conference_invalid => meTransferHold;
        internal bool peer_active => peerMicOn;
        internal bool holdconf_pending => selfHold;
        internal bool logged_on => selfMicOn;

        // The names CdtStateMachineThree (Leg1Peer) reads: the previous state, the peer hold, the
        // gateway channel, the far end, the gateway mic, leg 1 of the conference, the peer's
        // conference hold, the peer's mic, the peer's transfer hold, the user's hold and mic.
        internal CdtState Trigger => previousState;
        internal bool PeerHeld => allActivePeerNormalHold;
        internal bool PeerConnected => gwChannel;
        internal bool LineConnected => hasFarEnd;
        internal bool AgentConnected => gwMicOn;
        internal bool UserConnected => inConfLeg1;
        internal bool Conference => peerConfHold;
        internal bool PeerAvailable => peerMicOn;
        internal bool Transfer => peerTransferHold;
        internal bool LocalHold => selfHold;
        internal bool MediaActive => selfMicOn;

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
            int num = previousState.CompareTo(obj.previousState);
            if (num != 0)
            {
                return num;
            }
            num = (allActivePeerNormalHold ? 1 : 0) - (obj.allActivePeerNormalHold ? 1 : 0);
            return num != 0 ? num : CdtStateComparer.CompareLowerFlags(this, obj, null);
        }

        public int CompareTo(object obj)
        {
            return CompareTo((CdtStatePreconditions)obj);
        }

        public bool Equals(CdtStatePreconditions obj)
        {
            return obj != null && previousState.Equals(obj.previousState) && CdtStateComparer.LowerFlagsEqual(this, obj, null);
        }

        public override bool Equals(object obj)
        {
            return obj is CdtStatePreconditions other && Equals(other);
        }

        public override int GetHashCode()
        {
            int num = previousState.GetHashCode();
            foreach (bool flag in new[] { allActivePeerNormalHold, conCh, gwActive, gwChannel, gwConnected, gwMicOn, hasFarEnd, inConf, inConfLeg1, inConfLeg2, isSupervisor, meConfHold, meTransferHold, peerConfHold, peerMicOn, peerTransferHold, selfHold, selfMicOn })
            {
                num = -1640531527 + (flag ? 1 : 0) + ((num << 6) + (num >> 2));
            }
            return num;
        }
    }
}
