// Stands in for the union RingDownTransitionAction, which no part holds: the actions a ring-down transition asks for
// (recording, call history, ring tones, call id, auto drop), with the cases its callers name, in
// alphabetical order as in the other action unions.
namespace C9StateMachine;

[Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
[System.Serializable]
[System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
public sealed class RingDownTransitionAction : System.IEquatable<RingDownTransitionAction>, System.Collections.IStructuralEquatable, System.IComparable<RingDownTransitionAction>, System.IComparable, System.Collections.IStructuralComparable
{
    private static readonly string[] CaseNames = { "ArConnect", "ArPttAllBusy", "ArStartAccept", "ArStartBarge", "ArStartHold", "ArStartInit", "ArStopAuto", "ArStopHold", "ArStopPeer", "ArStopUser", "AutoDropButtonStore", "HsEnd", "HsMissed", "HsStart", "HsUpdate", "PlayRing", "PlayRung", "ReceiveCall", "StopRing", "StopRung", "UcidClear", "UcidCreate" };

    internal readonly int _tag;

    public static readonly RingDownTransitionAction ArConnect = new RingDownTransitionAction(0);
    public static readonly RingDownTransitionAction ArPttAllBusy = new RingDownTransitionAction(1);
    public static readonly RingDownTransitionAction ArStartAccept = new RingDownTransitionAction(2);
    public static readonly RingDownTransitionAction ArStartBarge = new RingDownTransitionAction(3);
    public static readonly RingDownTransitionAction ArStartHold = new RingDownTransitionAction(4);
    public static readonly RingDownTransitionAction ArStartInit = new RingDownTransitionAction(5);
    public static readonly RingDownTransitionAction ArStopAuto = new RingDownTransitionAction(6);
    public static readonly RingDownTransitionAction ArStopHold = new RingDownTransitionAction(7);
    public static readonly RingDownTransitionAction ArStopPeer = new RingDownTransitionAction(8);
    public static readonly RingDownTransitionAction ArStopUser = new RingDownTransitionAction(9);
    public static readonly RingDownTransitionAction AutoDropButtonStore = new RingDownTransitionAction(10);
    public static readonly RingDownTransitionAction HsEnd = new RingDownTransitionAction(11);
    public static readonly RingDownTransitionAction HsMissed = new RingDownTransitionAction(12);
    public static readonly RingDownTransitionAction HsStart = new RingDownTransitionAction(13);
    public static readonly RingDownTransitionAction HsUpdate = new RingDownTransitionAction(14);
    public static readonly RingDownTransitionAction PlayRing = new RingDownTransitionAction(15);
    public static readonly RingDownTransitionAction PlayRung = new RingDownTransitionAction(16);
    public static readonly RingDownTransitionAction ReceiveCall = new RingDownTransitionAction(17);
    public static readonly RingDownTransitionAction StopRing = new RingDownTransitionAction(18);
    public static readonly RingDownTransitionAction StopRung = new RingDownTransitionAction(19);
    public static readonly RingDownTransitionAction UcidClear = new RingDownTransitionAction(20);
    public static readonly RingDownTransitionAction UcidCreate = new RingDownTransitionAction(21);

    internal RingDownTransitionAction(int _tag)
    {
        this._tag = _tag;
    }

    public int Tag => _tag;

    internal object __DebugDisplay() => ToString();

    public override string ToString() => CaseNames[_tag];

    public int CompareTo(RingDownTransitionAction obj) => obj == null ? 1 : _tag - obj._tag;

    public int CompareTo(object obj) => CompareTo((RingDownTransitionAction)obj);

    public int CompareTo(object obj, System.Collections.IComparer comp) => CompareTo((RingDownTransitionAction)obj);

    public int GetHashCode(System.Collections.IEqualityComparer comp) => _tag;

    public override int GetHashCode() => _tag;

    public bool Equals(RingDownTransitionAction obj, System.Collections.IEqualityComparer comp) => Equals(obj);

    public bool Equals(object obj, System.Collections.IEqualityComparer comp) => obj is RingDownTransitionAction other && Equals(other);

    public bool Equals(RingDownTransitionAction obj) => obj != null && _tag == obj._tag;

    public override bool Equals(object obj) => obj is RingDownTransitionAction other && Equals(other);
}
