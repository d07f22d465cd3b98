/*
 * Defines two closed sets of named cases, CrUcid with three and RingAction with six, each as a
 * sealed class whose cases are shared instances identified by an integer tag. Callers get a case
 * from the static properties and test it with the Is properties or Tag. Equality, hashing and
 * ordering all reduce to comparing tags. ToString looks the tag up in CaseNames, so that array's
 * order must match the tag numbers.
 */
namespace C9StateMachine;

[Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
[System.Serializable]
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
[System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
public sealed class CrUcid : System.IEquatable<CrUcid>, System.Collections.IStructuralEquatable, System.IComparable<CrUcid>, System.IComparable, System.Collections.IStructuralComparable
{
    /// <summary>
    /// ToString indexes this array by _tag, so entries must stay in tag order 0 to 2; a tag outside
    /// that range makes ToString throw IndexOutOfRangeException.
    /// </summary>
    private static readonly string[] CaseNames = { "None", "Create", "Clear" };

    internal readonly int _tag;

    /// <summary>
    /// One instance per case is built at type initialisation and the static properties always
    /// return these; Equals still compares tags rather than references.
    /// </summary>
    internal static readonly CrUcid _unique_None = new CrUcid(0);
    internal static readonly CrUcid _unique_Create = new CrUcid(1);
    internal static readonly CrUcid _unique_Clear = new CrUcid(2);

    /// <summary>
    /// There is no range check here, so an out-of-range tag passed in goes unnoticed until ToString
    /// uses it.
    /// </summary>
    internal CrUcid(int _tag)
    {
        this._tag = _tag;
    }

    public static CrUcid None
    {
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
        get => _unique_None;
    }
    public bool IsNone => Tag == 0;

    public static CrUcid Create
    {
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
        get => _unique_Create;
    }
    public bool IsCreate => Tag == 1;

    public static CrUcid Clear
    {
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 2)]
        get => _unique_Clear;
    }
    public bool IsClear => Tag == 2;

    public int Tag => _tag;

    internal object __DebugDisplay()
    {
        return ToString();
    }

    public override string ToString()
    {
        return CaseNames[_tag];
    }

    /// <summary>
    /// Orders by tag, so None &lt; Create &lt; Clear, and any instance sorts after null. Example:
    /// Create.CompareTo(Clear) gives 1 - 2 = -1.
    /// </summary>
    public int CompareTo(CrUcid obj)
    {
        if (obj == null)
        {
            return 1;
        }
        return _tag == obj._tag ? 0 : _tag - obj._tag;
    }

    /// <summary>
    /// The cast throws InvalidCastException for an object of another type; null passes the cast and
    /// yields 1.
    /// </summary>
    public int CompareTo(object obj)
    {
        return CompareTo((CrUcid)obj);
    }

    /// <summary>
    /// The comparer argument is ignored, so tags alone decide the order.
    /// </summary>
    public int CompareTo(object obj, System.Collections.IComparer comp)
    {
        return CompareTo((CrUcid)obj);
    }

    /// <summary>
    /// The hash is the tag itself, which stays consistent with Equals because both look only at the
    /// tag.
    /// </summary>
    public int GetHashCode(System.Collections.IEqualityComparer comp)
    {
        return _tag;
    }

    /// <summary>
    /// The overload it calls ignores the comparer, so the result is just the tag.
    /// </summary>
    public override int GetHashCode()
    {
        return GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// A null argument gives false, and the comparer is not used.
    /// </summary>
    public bool Equals(CrUcid obj, System.Collections.IEqualityComparer comp)
    {
        return obj != null && _tag == obj._tag;
    }

    public bool Equals(object obj, System.Collections.IEqualityComparer comp)
    {
        // Any object that is not a CrUcid, including null, gives false rather than throwing.
        return obj is CrUcid other && Equals(other, comp);
    }

    public bool Equals(CrUcid obj)
    {
        return obj != null && _tag == obj._tag;
    }

    public override bool Equals(object obj)
    {
        return obj is CrUcid other && Equals(other);
    }
}

[Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
[System.Serializable]
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
[System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
public sealed class RingAction : System.IEquatable<RingAction>, System.Collections.IStructuralEquatable, System.IComparable<RingAction>, System.IComparable, System.Collections.IStructuralComparable
{
    /// <summary>
    /// ToString indexes this array by _tag, so entries must stay in tag order 0 to 5; adding a case
    /// in the middle means renumbering the tags of the cases after it.
    /// </summary>
    private static readonly string[] CaseNames = { "None", "PlayRing", "PlayRingConfLeg1", "PlayRung", "StopRing", "StopRung" };

    internal readonly int _tag;

    /// <summary>
    /// These six instances are the values the static properties return, one per tag.
    /// </summary>
    internal static readonly RingAction _unique_None = new RingAction(0);
    internal static readonly RingAction _unique_PlayRing = new RingAction(1);
    internal static readonly RingAction _unique_PlayRingConfLeg1 = new RingAction(2);
    internal static readonly RingAction _unique_PlayRung = new RingAction(3);
    internal static readonly RingAction _unique_StopRing = new RingAction(4);
    internal static readonly RingAction _unique_StopRung = new RingAction(5);

    internal RingAction(int _tag)
    {
        this._tag = _tag;
    }

    public static RingAction None
    {
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
        get => _unique_None;
    }
    public bool IsNone => Tag == 0;

    public static RingAction PlayRing
    {
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
        get => _unique_PlayRing;
    }
    public bool IsPlayRing => Tag == 1;

    public static RingAction PlayRingConfLeg1
    {
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 2)]
        get => _unique_PlayRingConfLeg1;
    }
    public bool IsPlayRingConfLeg1 => Tag == 2;

    public static RingAction PlayRung
    {
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 3)]
        get => _unique_PlayRung;
    }
    public bool IsPlayRung => Tag == 3;

    public static RingAction StopRing
    {
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 4)]
        get => _unique_StopRing;
    }
    public bool IsStopRing => Tag == 4;

    public static RingAction StopRung
    {
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 5)]
        get => _unique_StopRung;
    }
    public bool IsStopRung => Tag == 5;

    public int Tag => _tag;

    internal object __DebugDisplay()
    {
        return ToString();
    }

    public override string ToString()
    {
        return CaseNames[_tag];
    }

    /// <summary>
    /// The result is the tag difference, not just -1, 0 or 1. Example: StopRing.CompareTo(PlayRing)
    /// gives 4 - 1 = 3, and a null argument gives 1.
    /// </summary>
    public int CompareTo(RingAction obj)
    {
        if (obj == null)
        {
            return 1;
        }
        return _tag == obj._tag ? 0 : _tag - obj._tag;
    }

    /// <summary>
    /// The cast throws InvalidCastException for an object of another type; null passes the cast and
    /// yields 1.
    /// </summary>
    public int CompareTo(object obj)
    {
        return CompareTo((RingAction)obj);
    }

    public int CompareTo(object obj, System.Collections.IComparer comp)
    {
        return CompareTo((RingAction)obj);
    }

    /// <summary>
    /// The hash equals the tag, so the six cases hash to 0 through 5.
    /// </summary>
    public int GetHashCode(System.Collections.IEqualityComparer comp)
    {
        return _tag;
    }

    public override int GetHashCode()
    {
        return GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(RingAction obj, System.Collections.IEqualityComparer comp)
    {
        return obj != null && _tag == obj._tag;
    }

    /// <summary>
    /// Any object that is not a RingAction, including null, gives false.
    /// </summary>
    public bool Equals(object obj, System.Collections.IEqualityComparer comp)
    {
        return obj is RingAction other && Equals(other, comp);
    }

    public bool Equals(RingAction obj)
    {
        return obj != null && _tag == obj._tag;
    }

    public override bool Equals(object obj)
    {
        return obj is RingAction other && Equals(other);
    }
}
