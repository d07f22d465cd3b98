// Stands in for the call-record union Cr, which no part holds: the record action of a CrAction
// (CallReference in the state machine tables), with the cases its callers name.
namespace C9StateMachine;

/// <summary>
/// Represents a call reference's record action as one of five cases: None, Start, Stop, Ptt and
/// Event. Each case is a single shared instance told apart by an integer tag from 0 to 4, and the
/// attributes mark the class as a sum type and each getter as the union case with that tag.
/// Equality, hashing and ordering use the tag alone, and ToString maps the tag to its name through
/// CaseNames.
/// </summary>
[Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
[System.Serializable]
[System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
public sealed class Cr : System.IEquatable<Cr>, System.Collections.IStructuralEquatable, System.IComparable<Cr>, System.IComparable, System.Collections.IStructuralComparable
{
    /// <summary>
    /// Indexed by tag, so entry n must name the case whose tag is n; a tag outside 0 to 4 makes
    /// ToString throw IndexOutOfRangeException.
    /// </summary>
    private static readonly string[] CaseNames = { "None", "Start", "Stop", "Ptt", "Event" };

    internal readonly int _tag;

    /// <summary>
    /// Created once at type initialization and returned by the matching getter, so every read of
    /// Cr.None gives the same instance.
    /// </summary>
    internal static readonly Cr _unique_None = new Cr(0);
    internal static readonly Cr _unique_Start = new Cr(1);
    internal static readonly Cr _unique_Stop = new Cr(2);
    internal static readonly Cr _unique_Ptt = new Cr(3);
    internal static readonly Cr _unique_Event = new Cr(4);

    /// <summary>
    /// Internal, so code in this assembly can build a Cr with any tag; one built with tag 1 still
    /// equals Start, because Equals compares tags.
    /// </summary>
    internal Cr(int _tag)
    {
        this._tag = _tag;
    }

    public static Cr None
    {
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
        get => _unique_None;
    }
    public bool IsNone => Tag == 0;

    public static Cr Start
    {
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
        get => _unique_Start;
    }
    public bool IsStart => Tag == 1;

    public static Cr Stop
    {
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 2)]
        get => _unique_Stop;
    }
    public bool IsStop => Tag == 2;

    public static Cr Ptt
    {
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 3)]
        get => _unique_Ptt;
    }
    public bool IsPtt => Tag == 3;

    public static Cr Event
    {
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 4)]
        get => _unique_Event;
    }
    public bool IsEvent => Tag == 4;

    public int Tag => _tag;

    internal object __DebugDisplay() => ToString();

    public override string ToString() => CaseNames[_tag];

    /// <summary>
    /// A null argument returns 1, so null sorts first; otherwise the tag difference orders cases,
    /// e.g. Stop.CompareTo(Start) is 2 - 1 = 1.
    /// </summary>
    public int CompareTo(Cr obj) => obj == null ? 1 : _tag - obj._tag;

    /// <summary>
    /// A non-Cr argument throws InvalidCastException; null passes through and yields 1.
    /// </summary>
    public int CompareTo(object obj) => CompareTo((Cr)obj);

    public int CompareTo(object obj, System.Collections.IComparer comp) => CompareTo((Cr)obj);

    /// <summary>
    /// The comparer is ignored, and the hash is the tag, consistent with Equals.
    /// </summary>
    public int GetHashCode(System.Collections.IEqualityComparer comp) => _tag;

    public override int GetHashCode() => _tag;

    public bool Equals(Cr obj, System.Collections.IEqualityComparer comp) => Equals(obj);

    public bool Equals(object obj, System.Collections.IEqualityComparer comp) => obj is Cr other && Equals(other);

    public bool Equals(Cr obj) => obj != null && _tag == obj._tag;

    public override bool Equals(object obj) => obj is Cr other && Equals(other);
}
