// Stands in for the union RingDownTransitionAction, which no part holds: the actions a ring-down transition asks for
// (recording, call history, ring tones, call id, auto drop), with the cases its callers name, in
// alphabetical order as in the other action unions.
namespace C9StateMachine;

/// <summary>
/// Lists the actions a ring-down transition can ask for as twenty-two cases, tagged 0 to 21 in
/// alphabetical order of their names. The names group into recording actions starting with Ar,
/// history actions starting with Hs, playing and stopping Ring and Rung, clearing and creating the
/// Ucid, receiving a call, and storing the auto drop button. Each case is one instance made at type
/// initialization and exposed through a get-only static property whose attribute carries its tag.
/// Equality, hashing and ordering use only the tag, so cases compare alphabetically, and ToString
/// maps the tag back to a name through CaseNames.
/// </summary>
[Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
[System.Serializable]
[System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
public sealed class RingDownTransitionAction : System.IEquatable<RingDownTransitionAction>, System.Collections.IStructuralEquatable, System.IComparable<RingDownTransitionAction>, System.IComparable, System.Collections.IStructuralComparable
{
    /// <summary>
    /// Entry n names the case with tag n. Adding a case means inserting its name here, renumbering
    /// every later tag and its UnionCase attribute, and keeping both in step. Otherwise ToString
    /// reports the wrong name, or throws IndexOutOfRangeException for a tag of 22 or more.
    /// </summary>
    private static readonly string[] CaseNames = { "ArConnect", "ArPttAllBusy", "ArStartAccept", "ArStartBarge", "ArStartHold", "ArStartInit", "ArStopAuto", "ArStopHold", "ArStopPeer", "ArStopUser", "AutoDropButtonStore", "HsEnd", "HsMissed", "HsStart", "HsUpdate", "PlayRing", "PlayRung", "ReceiveCall", "StopRing", "StopRung", "UcidClear", "UcidCreate" };

    /// <summary>
    /// Set only by the constructor and read-only afterwards, so a case's tag never changes.
    /// </summary>
    internal readonly int _tag;

    /// <summary>
    /// The initializer runs once when the type is initialized, so every read of ArConnect returns
    /// the same object with tag 0.
    /// </summary>
    public static RingDownTransitionAction ArConnect { [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)] get; } = new RingDownTransitionAction(0);
    public static RingDownTransitionAction ArPttAllBusy { [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)] get; } = new RingDownTransitionAction(1);
    public static RingDownTransitionAction ArStartAccept { [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 2)] get; } = new RingDownTransitionAction(2);
    public static RingDownTransitionAction ArStartBarge { [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 3)] get; } = new RingDownTransitionAction(3);
    public static RingDownTransitionAction ArStartHold { [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 4)] get; } = new RingDownTransitionAction(4);
    public static RingDownTransitionAction ArStartInit { [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 5)] get; } = new RingDownTransitionAction(5);
    public static RingDownTransitionAction ArStopAuto { [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 6)] get; } = new RingDownTransitionAction(6);
    public static RingDownTransitionAction ArStopHold { [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 7)] get; } = new RingDownTransitionAction(7);
    public static RingDownTransitionAction ArStopPeer { [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 8)] get; } = new RingDownTransitionAction(8);
    public static RingDownTransitionAction ArStopUser { [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 9)] get; } = new RingDownTransitionAction(9);
    /// <summary>
    /// AutoDropButtonStore takes tag 10 because its name sorts after ArStopUser and before HsEnd;
    /// ordering follows the tag, not the string.
    /// </summary>
    public static RingDownTransitionAction AutoDropButtonStore { [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 10)] get; } = new RingDownTransitionAction(10);
    public static RingDownTransitionAction HsEnd { [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 11)] get; } = new RingDownTransitionAction(11);
    public static RingDownTransitionAction HsMissed { [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 12)] get; } = new RingDownTransitionAction(12);
    public static RingDownTransitionAction HsStart { [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 13)] get; } = new RingDownTransitionAction(13);
    public static RingDownTransitionAction HsUpdate { [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 14)] get; } = new RingDownTransitionAction(14);
    /// <summary>
    /// The tone cases sit in pairs: PlayRing 15 and PlayRung 16, then StopRing 18 and StopRung 19.
    /// </summary>
    public static RingDownTransitionAction PlayRing { [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 15)] get; } = new RingDownTransitionAction(15);
    public static RingDownTransitionAction PlayRung { [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 16)] get; } = new RingDownTransitionAction(16);
    public static RingDownTransitionAction ReceiveCall { [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 17)] get; } = new RingDownTransitionAction(17);
    public static RingDownTransitionAction StopRing { [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 18)] get; } = new RingDownTransitionAction(18);
    public static RingDownTransitionAction StopRung { [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 19)] get; } = new RingDownTransitionAction(19);
    public static RingDownTransitionAction UcidClear { [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 20)] get; } = new RingDownTransitionAction(20);
    /// <summary>
    /// UcidCreate holds the highest tag, 21, which matches the last CaseNames entry.
    /// </summary>
    public static RingDownTransitionAction UcidCreate { [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 21)] get; } = new RingDownTransitionAction(21);

    /// <summary>
    /// Internal, so only this assembly can make values. One made with a known tag equals the shared
    /// case with that tag; one with a tag outside 0 to 21 breaks ToString.
    /// </summary>
    internal RingDownTransitionAction(int _tag)
    {
        this._tag = _tag;
    }

    public int Tag => _tag;

    internal object __DebugDisplay() => ToString();

    public override string ToString() => CaseNames[_tag];

    /// <summary>
    /// Null sorts below every case (result 1). Otherwise the tag difference gives the order:
    /// PlayRing.CompareTo(HsEnd) is 15 - 11 = 4, positive because PlayRing comes later
    /// alphabetically.
    /// </summary>
    public int CompareTo(RingDownTransitionAction obj) => obj == null ? 1 : _tag - obj._tag;

    /// <summary>
    /// An argument of another type throws InvalidCastException; null yields 1.
    /// </summary>
    public int CompareTo(object obj) => CompareTo((RingDownTransitionAction)obj);

    /// <summary>
    /// The comparer argument is not used, so ordering is always by tag.
    /// </summary>
    public int CompareTo(object obj, System.Collections.IComparer comp) => CompareTo((RingDownTransitionAction)obj);

    /// <summary>
    /// The tag doubles as the hash code, which keeps hashes consistent with tag-based Equals and
    /// gives each case a distinct hash.
    /// </summary>
    public int GetHashCode(System.Collections.IEqualityComparer comp) => _tag;

    public override int GetHashCode() => _tag;

    /// <summary>
    /// The equality comparer is not used, so structural and plain equality always agree.
    /// </summary>
    public bool Equals(RingDownTransitionAction obj, System.Collections.IEqualityComparer comp) => Equals(obj);

    public bool Equals(object obj, System.Collections.IEqualityComparer comp) => obj is RingDownTransitionAction other && Equals(other);

    /// <summary>
    /// Compares tags, not references, so two instances with the same tag are equal.
    /// </summary>
    public bool Equals(RingDownTransitionAction obj) => obj != null && _tag == obj._tag;

    public override bool Equals(object obj) => obj is RingDownTransitionAction other && Equals(other);
}
