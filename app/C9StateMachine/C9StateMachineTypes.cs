/*
 * Defines three value types for the state machine, each with structural equality, ordering and
 * hashing and each formatted through FSharp.Core's %+A printing. CrAction is a record of a Cr, a
 * CrEvent and a CrUcid; it compares fields in that order and hashes them in the reverse order.
 * ClickHandlerMode and CtiDropping are closed sets of cases, each stored as an integer tag with a
 * static instance per case. For those two, equality, ordering and hashing all reduce to the tag
 * alone.
 */
using System;
using System.Collections;
using System.Diagnostics;
using Microsoft.FSharp.Core;

namespace C9StateMachine;

[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class CrAction : IEquatable<CrAction>, IStructuralEquatable, IComparable<CrAction>, IComparable, IStructuralComparable
{
    /// <summary>
    /// Backing fields for the three public properties; comparison, equality and hashing read these
    /// fields directly rather than going through the properties.
    /// </summary>
    internal Cr ReferenceValue;
    internal CrEvent EventValue;
    internal CrUcid CallIdValue;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public Cr Cr => ReferenceValue;

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public CrEvent CrEvent => EventValue;

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public CrUcid CrUcid => CallIdValue;

    public CrAction(Cr cr, CrEvent crEvent, CrUcid crUcid)
    {
        ReferenceValue = cr;
        EventValue = crEvent;
        CallIdValue = crUcid;
    }

    public override string ToString()
    {
        // %+A prints the record structurally, including field names, so the text reflects the
        // current values of all three fields.
        var format = new PrintfFormat<FSharpFunc<CrAction, string>, Unit, string, string, CrAction>("%+A");
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<CrAction, string>>(format).Invoke(this);
    }

    public int CompareTo(CrAction obj)
    {
        // LanguagePrimitives.GenericComparer makes each field comparison structural, so nested
        // F#-style values are ordered by content rather than by reference.
        return CompareTo(obj, LanguagePrimitives.GenericComparer);
    }

    public int CompareTo(object obj)
    {
        // The cast throws InvalidCastException for a non-CrAction argument; a null argument casts
        // to null and yields 1 in the overload below.
        return CompareTo((CrAction)obj);
    }

    /// <summary>
    /// Lexicographic order: Cr decides first, then CrEvent, then CrUcid. For example, with equal Cr
    /// values and differing events, the event result is returned and CrUcid is never compared. A
    /// null other returns 1, so null sorts before every instance.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
        var other = (CrAction)obj;
        if (other == null)
        {
            return 1;
        }

        int result = ReferenceValue.CompareTo(other.ReferenceValue, comp);
        if (result != 0)
        {
            return result;
        }

        result = EventValue.CompareTo(other.EventValue, comp);
        if (result != 0)
        {
            return result;
        }

        return CallIdValue.CompareTo(other.CallIdValue, comp);
    }

    public int GetHashCode(IEqualityComparer comp)
    {
        // Fields are folded in the reverse of declaration order, CallId first. Each step adds the
        // constant, the field hash, and the previous hash shifted left 6 and right 2. On the first
        // step hash is 0, so the result is just the constant plus the CallId hash. The sum wraps
        // on overflow instead of throwing.
        int hash = 0;
        hash = -1640531527 + (CallIdValue.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (EventValue.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (ReferenceValue.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
        return hash;
    }

    public override int GetHashCode()
    {
        // Default hashing routes through the generic equality comparer, so field hashes are
        // structural, matching the comparer-based Equals.
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(CrAction obj, IEqualityComparer comp)
    {
        // Null is never equal; the fields are then compared with short-circuiting, so a mismatch
        // on Cr skips the other two.
        if (obj == null)
        {
            return false;
        }

        return ReferenceValue.Equals(obj.ReferenceValue, comp)
            && EventValue.Equals(obj.EventValue, comp)
            && CallIdValue.Equals(obj.CallIdValue, comp);
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        // The type pattern returns false for null or any other type instead of throwing.
        return obj is CrAction other && Equals(other, comp);
    }

    public bool Equals(CrAction obj)
    {
        if (obj == null)
        {
            return false;
        }

        // Unlike the comparer overload, this calls each field's own Equals with no comparer
        // passed.
        return ReferenceValue.Equals(obj.ReferenceValue)
            && EventValue.Equals(obj.EventValue)
            && CallIdValue.Equals(obj.CallIdValue);
    }

    public override bool Equals(object obj)
    {
        return obj is CrAction other && Equals(other);
    }
}

[Serializable]
[DebuggerDisplay("{__DebugDisplay(),nq}")]
[CompilationMapping(SourceConstructFlags.SumType)]
public sealed class ClickHandlerMode : IEquatable<ClickHandlerMode>, IStructuralEquatable, IComparable<ClickHandlerMode>, IComparable, IStructuralComparable
{
    /// <summary>
    /// Case number: 0 Disabled, 1 Standard, 2 Inherit; it is the only state and alone decides
    /// equality, order and hash.
    /// </summary>
    internal readonly int tag;

    /// <summary>
    /// The case properties return these shared instances. Because equality compares tags, another
    /// instance built with the same tag still counts as equal.
    /// </summary>
    internal static readonly ClickHandlerMode DisabledInstance = new ClickHandlerMode(0);
    internal static readonly ClickHandlerMode StandardInstance = new ClickHandlerMode(1);
    internal static readonly ClickHandlerMode InheritInstance = new ClickHandlerMode(2);

    internal ClickHandlerMode(int tag)
    {
        this.tag = tag;
    }

    public static ClickHandlerMode Disabled
    {
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        get { return DisabledInstance; }
    }

    public bool IsDisabled => Tag == 0;

    public static ClickHandlerMode Standard
    {
        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        get { return StandardInstance; }
    }

    public bool IsStandard => Tag == 1;

    public static ClickHandlerMode Inherit
    {
        [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
        get { return InheritInstance; }
    }

    public bool IsInherit => Tag == 2;

    public int Tag => tag;

    /// <summary>
    /// Called by the DebuggerDisplay attribute to render the case in the debugger.
    /// </summary>
    internal object __DebugDisplay()
    {
        var format = new PrintfFormat<FSharpFunc<ClickHandlerMode, string>, Unit, string, string, string>("%+0.8A");
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ClickHandlerMode, string>>(format).Invoke(this);
    }

    public override string ToString()
    {
        var format = new PrintfFormat<FSharpFunc<ClickHandlerMode, string>, Unit, string, string, ClickHandlerMode>("%+A");
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ClickHandlerMode, string>>(format).Invoke(this);
    }

    /// <summary>
    /// Orders by tag, so Disabled &lt; Standard &lt; Inherit. For example, Inherit against Disabled
    /// returns 2 - 0 = 2. Null returns 1.
    /// </summary>
    public int CompareTo(ClickHandlerMode obj)
    {
        if (obj == null)
        {
            return 1;
        }

        return tag == obj.tag ? 0 : tag - obj.tag;
    }

    public int CompareTo(object obj)
    {
        return CompareTo((ClickHandlerMode)obj);
    }

    /// <summary>
    /// The comparer is ignored because the tag is a plain int.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
        return CompareTo((ClickHandlerMode)obj);
    }

    /// <summary>
    /// The hash is the tag itself, so Standard hashes to 1 under any comparer.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
        return tag;
    }

    public override int GetHashCode()
    {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(ClickHandlerMode obj, IEqualityComparer comp)
    {
        return obj != null && tag == obj.tag;
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        return obj is ClickHandlerMode other && Equals(other, comp);
    }

    public bool Equals(ClickHandlerMode obj)
    {
        return obj != null && tag == obj.tag;
    }

    public override bool Equals(object obj)
    {
        return obj is ClickHandlerMode other && Equals(other);
    }
}

[Serializable]
[DebuggerDisplay("{__DebugDisplay(),nq}")]
[CompilationMapping(SourceConstructFlags.SumType)]
public sealed class CtiDropping : IEquatable<CtiDropping>, IStructuralEquatable, IComparable<CtiDropping>, IComparable, IStructuralComparable
{
    /// <summary>
    /// Case number: 0 None, 1 FarEnd, 2 User, 3 Peer; equality, ordering and hashing use only this
    /// value.
    /// </summary>
    internal readonly int tag;

    /// <summary>
    /// Shared instances returned by the case properties; tag-based equality treats any instance
    /// with the same tag as the same case.
    /// </summary>
    internal static readonly CtiDropping NoneInstance = new CtiDropping(0);
    internal static readonly CtiDropping FarEndInstance = new CtiDropping(1);
    internal static readonly CtiDropping UserInstance = new CtiDropping(2);
    internal static readonly CtiDropping PeerInstance = new CtiDropping(3);

    internal CtiDropping(int tag)
    {
        this.tag = tag;
    }

    public static CtiDropping None
    {
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        get { return NoneInstance; }
    }

    public bool IsNone => Tag == 0;

    public static CtiDropping FarEnd
    {
        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        get { return FarEndInstance; }
    }

    public bool IsFarEnd => Tag == 1;

    public static CtiDropping User
    {
        [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
        get { return UserInstance; }
    }

    public bool IsUser => Tag == 2;

    public static CtiDropping Peer
    {
        [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
        get { return PeerInstance; }
    }

    public bool IsPeer => Tag == 3;

    public int Tag => tag;

    /// <summary>
    /// Supplies the text the DebuggerDisplay attribute shows for this value.
    /// </summary>
    internal object __DebugDisplay()
    {
        var format = new PrintfFormat<FSharpFunc<CtiDropping, string>, Unit, string, string, string>("%+0.8A");
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<CtiDropping, string>>(format).Invoke(this);
    }

    public override string ToString()
    {
        var format = new PrintfFormat<FSharpFunc<CtiDropping, string>, Unit, string, string, CtiDropping>("%+A");
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<CtiDropping, string>>(format).Invoke(this);
    }

    /// <summary>
    /// Tag difference gives the order None &lt; FarEnd &lt; User &lt; Peer. For example, Peer
    /// against FarEnd returns 3 - 1 = 2. Null sorts first.
    /// </summary>
    public int CompareTo(CtiDropping obj)
    {
        if (obj == null)
        {
            return 1;
        }

        return tag == obj.tag ? 0 : tag - obj.tag;
    }

    public int CompareTo(object obj)
    {
        return CompareTo((CtiDropping)obj);
    }

    /// <summary>
    /// Delegates to the typed overload; the comparer plays no part for an int tag.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
        return CompareTo((CtiDropping)obj);
    }

    /// <summary>
    /// Returns the tag, so the four cases hash to 0 through 3.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
        return tag;
    }

    public override int GetHashCode()
    {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(CtiDropping obj, IEqualityComparer comp)
    {
        return obj != null && tag == obj.tag;
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        return obj is CtiDropping other && Equals(other, comp);
    }

    public bool Equals(CtiDropping obj)
    {
        return obj != null && tag == obj.tag;
    }

    public override bool Equals(object obj)
    {
        return obj is CtiDropping other && Equals(other);
    }
}
