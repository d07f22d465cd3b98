/*
 * Maps an origin state, a target state and a dropping value to a fixed status-change record.
 * CtiCdtStatePreconditions holds the three inputs. CtiCdtStateMachine.GetStatus switches on the
 * origin state's Tag, then on the target state's Tag, and for a few pairs on the dropping's Tag.
 * It returns a new CtiCdtStateChange that carries a status code, a status reason, a send flag and
 * a row id. Both records are immutable after construction and give structural equality, hashing
 * and ordering over their fields, so they can serve as dictionary keys or be sorted.
 */
using System;
using System.Collections;
using System.Diagnostics;
using Microsoft.FSharp.Core;

namespace C9StateMachine
{
    /// <summary>
    /// Input key for GetStatus. Its three fields are set only in the constructor, and GetStatus and
    /// the comparison members read them directly rather than through the properties.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class CtiCdtStatePreconditions
        : IEquatable<CtiCdtStatePreconditions>, IComparable<CtiCdtStatePreconditions>, System.Collections.IStructuralEquatable, IComparable, IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal CdtState originState;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal CdtState targetState;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal CtiDropping originDropping;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public CdtState FromState
        {
            [DebuggerNonUserCode]
            get
            {
                return this.originState;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public CdtState ToState
        {
            [DebuggerNonUserCode]
            get
            {
                return this.targetState;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public CtiDropping FromDropping
        {
            [DebuggerNonUserCode]
            get
            {
                return this.originDropping;
            }
        }

        /// <summary>
        /// Stores the arguments exactly as given, with no validation, so any invalid combination
        /// surfaces only later, when GetStatus reads the Tag values.
        /// </summary>
        public CtiCdtStatePreconditions(CdtState fromState, CdtState toState, CtiDropping fromDropping)
        {
            this.originState = fromState;
            this.targetState = toState;
            this.originDropping = fromDropping;
        }

        /// <summary>
        /// Formats the record with F#'s structured %+A printing, so the text shows each field by
        /// name rather than the type name alone.
        /// </summary>
        public override string ToString()
        {
            PrintfFormat<FSharpFunc<CtiCdtStatePreconditions, string>, Unit, string, string> format = new PrintfFormat<FSharpFunc<CtiCdtStatePreconditions, string>, Unit, string, string, CtiCdtStatePreconditions>("%+A");
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<CtiCdtStatePreconditions, string>>(format).Invoke(this);
        }

        /// <summary>
        /// Orders lexicographically: origin state first, then target state, then dropping,
        /// returning the first non-zero field comparison. Two preconditions with equal origins but
        /// different targets are ordered by target alone, and dropping is never consulted. A null
        /// argument compares as smaller, so null sorts before any instance.
        /// </summary>
        public int CompareTo(CtiCdtStatePreconditions obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int num;
                    // Each field comparison receives F#'s generic comparer, which is re-read
                    // before every field; the same comparer is used throughout.
                    IComparer genericComparer = LanguagePrimitives.GenericComparer;
                    CdtState obj2 = this.originState;
                    CdtState obj3 = obj.originState;
                    num = obj2.CompareTo((object)obj3, genericComparer);
                    if (num < 0)
                    {
                        return num;
                    }
                    else if (num > 0)
                    {
                        return num;
                    }
                    genericComparer = LanguagePrimitives.GenericComparer;
                    obj2 = this.targetState;
                    obj3 = obj.targetState;
                    int num2 = obj2.CompareTo((object)obj3, genericComparer);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    else if (num2 > 0)
                    {
                        return num2;
                    }
                    genericComparer = LanguagePrimitives.GenericComparer;
                    CtiDropping x = this.originDropping;
                    CtiDropping y = obj.originDropping;
                    return x.CompareTo((object)y, genericComparer);
                }
                return 1;
            }
            else
            {
                if (obj != null)
                {
                    return -1;
                }
                return 0;
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException for a non-null object of another type; a null
        /// argument passes through and yields 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return this.CompareTo((CtiCdtStatePreconditions)obj);
        }

        /// <summary>
        /// Same field order and null handling as the typed CompareTo, but the caller's comparer is
        /// passed to each field comparison, so a custom comparer changes how the states and
        /// dropping are ranked.
        /// </summary>
        public int CompareTo(object obj, System.Collections.IComparer comp)
        {
            CtiCdtStatePreconditions obj2 = (CtiCdtStatePreconditions)obj;
            if (this != null)
            {
                if ((CtiCdtStatePreconditions)obj != null)
                {
                    int num;
                    CdtState obj3 = this.originState;
                    CdtState obj4 = obj2.originState;
                    num = obj3.CompareTo((object)obj4, comp);
                    if (num < 0)
                    {
                        return num;
                    }
                    else if (num > 0)
                    {
                        return num;
                    }
                    obj3 = this.targetState;
                    obj4 = obj2.targetState;
                    int num2 = obj3.CompareTo((object)obj4, comp);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    else if (num2 > 0)
                    {
                        return num2;
                    }
                    CtiDropping x = this.originDropping;
                    CtiDropping y = obj2.originDropping;
                    return x.CompareTo((object)y, comp);
                }
                return 1;
            }
            else
            {
                if ((CtiCdtStatePreconditions)obj != null)
                {
                    return -1;
                }
                return 0;
            }
        }

        /// <summary>
        /// Folds the field hashes in the order dropping, target, origin. Each step adds the field's
        /// hash under comp, plus the running value shifted left 6 and right 2, to a fixed constant.
        /// It uses the same three fields Equals checks, so records equal under comp get equal
        /// hashes. Because num starts at 0, the first step is just the constant plus the dropping
        /// hash.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                num = -1640531527 + (this.originDropping.GetHashCode(comp) + (num << 6) + (num >> 2));
                num = -1640531527 + (this.targetState.GetHashCode(comp) + (num << 6) + (num >> 2));
                return -1640531527 + (this.originState.GetHashCode(comp) + (num << 6) + (num >> 2));
            }
            return 0;
        }

        /// <summary>
        /// Hashes through F#'s generic equality comparer so dictionary lookups agree with the
        /// structural Equals overloads.
        /// </summary>
        public override int GetHashCode()
        {
            return ((System.Collections.IStructuralEquatable)this).GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Compares origin, then target, then dropping under comp and stops at the first mismatch.
        /// A null argument gives false.
        /// </summary>
        public bool Equals(CtiCdtStatePreconditions obj, System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (this.originState.Equals(obj.originState, comp))
                    {
                        if (this.targetState.Equals(obj.targetState, comp))
                        {
                            return this.originDropping.Equals(obj.originDropping, comp);
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return obj == null;
        }

        /// <summary>
        /// Unlike CompareTo(object), a null or non-matching object returns false instead of
        /// throwing.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            CtiCdtStatePreconditions ctiCdtStatePreconditions = this;
            CtiCdtStatePreconditions ctiCdtStatePreconditions2 = obj as CtiCdtStatePreconditions;
            if (ctiCdtStatePreconditions2 != null)
            {
                return ctiCdtStatePreconditions.Equals(ctiCdtStatePreconditions2, comp);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Same short-circuit order as the comparer overload, but each field uses its own Equals.
        /// </summary>
        public bool Equals(CtiCdtStatePreconditions obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (this.originState.Equals(obj.originState))
                    {
                        if (this.targetState.Equals(obj.targetState))
                        {
                            return this.originDropping.Equals(obj.originDropping);
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return obj == null;
        }

        /// <summary>
        /// Null or any other type yields false; otherwise the typed Equals decides.
        /// </summary>
        public override bool Equals(object obj)
        {
            CtiCdtStatePreconditions ctiCdtStatePreconditions = obj as CtiCdtStatePreconditions;
            if (ctiCdtStatePreconditions != null)
            {
                return this.Equals(ctiCdtStatePreconditions);
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Result of GetStatus. All four fields take part in equality and hashing, so two changes are
    /// equal only when code, reason, send flag and row id all match.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class CtiCdtStateChange
        : IEquatable<CtiCdtStateChange>, IComparable<CtiCdtStateChange>, System.Collections.IStructuralEquatable, IComparable, IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int code;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int reason;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool shouldSend;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int rowNumber;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public int StatusCode
        {
            [DebuggerNonUserCode]
            get
            {
                return this.code;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public int StatusReason
        {
            [DebuggerNonUserCode]
            get
            {
                return this.reason;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public bool Send
        {
            [DebuggerNonUserCode]
            get
            {
                return this.shouldSend;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public int RowId
        {
            [DebuggerNonUserCode]
            get
            {
                return this.rowNumber;
            }
        }

        public CtiCdtStateChange(int statusCode, int statusReason, bool send, int rowId)
        {
            this.code = statusCode;
            this.reason = statusReason;
            this.shouldSend = send;
            this.rowNumber = rowId;
        }

        public override string ToString()
        {
            PrintfFormat<FSharpFunc<CtiCdtStateChange, string>, Unit, string, string> format = new PrintfFormat<FSharpFunc<CtiCdtStateChange, string>, Unit, string, string, CtiCdtStateChange>("%+A");
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<CtiCdtStateChange, string>>(format).Invoke(this);
        }

        /// <summary>
        /// The ordering of two non-null instances comes from
        /// PreconditionComparison.CtiCdtStateChangeComparer.CompareCtiChanges, with null passed as
        /// the comparer. A null argument makes this instance compare as larger.
        /// </summary>
        public int CompareTo(CtiCdtStateChange obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    return PreconditionComparison.CtiCdtStateChangeComparer.CompareCtiChanges(this, obj, null);
                }
                return 1;
            }
            else
            {
                if (obj != null)
                {
                    return -1;
                }
                return 0;
            }
        }

        public int CompareTo(object obj)
        {
            return this.CompareTo((CtiCdtStateChange)obj);
        }

        /// <summary>
        /// The cast runs first, so a non-null object of another type throws before delegation. Both
        /// the raw object and the cast value are handed on, with null in the comparer position; the
        /// comp argument is not forwarded.
        /// </summary>
        public int CompareTo(object obj, System.Collections.IComparer comp)
        {
            CtiCdtStateChange ctiCdtStateChange = (CtiCdtStateChange)obj;
            if (this != null)
            {
                return PreconditionComparison.CtiCdtStateChangeComparer.CompareCtiChangeToObject(this, obj, ctiCdtStateChange, null);
            }
            else
            {
                if ((CtiCdtStateChange)obj != null)
                {
                    return -1;
                }
                return 0;
            }
        }

        /// <summary>
        /// Folds rowNumber, the send flag as 1 for true and 0 for false, reason, then code, using
        /// the same shift-and-add step as the preconditions hash. Every field is a plain int or
        /// bool, so comp is not consulted.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                num = -1640531527 + (this.rowNumber + (num << 6) + (num >> 2));
                num = -1640531527 + ((this.shouldSend ? 1 : 0) + (num << 6) + (num >> 2));
                num = -1640531527 + (this.reason + (num << 6) + (num >> 2));
                return -1640531527 + (this.code + (num << 6) + (num >> 2));
            }
            return 0;
        }

        public override int GetHashCode()
        {
            return ((System.Collections.IStructuralEquatable)this).GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Checks code, reason, send flag and row id in that order and returns false at the first
        /// difference. comp is unused because all fields are primitives.
        /// </summary>
        public bool Equals(CtiCdtStateChange obj, System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (this.code == obj.code)
                    {
                        if (this.reason == obj.reason)
                        {
                            if (this.shouldSend == obj.shouldSend)
                            {
                                return this.rowNumber == obj.rowNumber;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return obj == null;
        }

        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            CtiCdtStateChange ctiCdtStateChange = this;
            CtiCdtStateChange ctiCdtStateChange2 = obj as CtiCdtStateChange;
            if (ctiCdtStateChange2 != null)
            {
                return ctiCdtStateChange.Equals(ctiCdtStateChange2, comp);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Same field-by-field check as the comparer overload. A null argument yields false.
        /// </summary>
        public bool Equals(CtiCdtStateChange obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (this.code == obj.code)
                    {
                        if (this.reason == obj.reason)
                        {
                            if (this.shouldSend == obj.shouldSend)
                            {
                                return this.rowNumber == obj.rowNumber;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return obj == null;
        }

        public override bool Equals(object obj)
        {
            CtiCdtStateChange ctiCdtStateChange = obj as CtiCdtStateChange;
            if (ctiCdtStateChange != null)
            {
                return this.Equals(ctiCdtStateChange);
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Holds no state; its only member is the static lookup, so it can be called without an
    /// instance.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public class CtiCdtStateMachine
    {
        /// <summary>
        /// Looks up the change for one transition by a two-level switch on the origin Tag, then the
        /// target Tag. A null status throws NullReferenceException on the first field read. Every
        /// origin branch, the default one included, maps target Tag 13 to code 0, reason 1, send
        /// true, and target Tag 7 to code 1 with send true; only the reason and row id vary between
        /// origins. A target not listed under its origin falls through a break to the fallback at
        /// the end.
        /// </summary>
        public static CtiCdtStateChange GetStatus(CtiCdtStatePreconditions status)
        {
            switch (status.originState.Tag)
            {
                // Example: origin Tag 1 with target Tag 9 returns (6, 16, false, 75). Origin Tag 1
                // with target Tag 4 has no case and reaches the fallback.
                case 1:
                    switch (status.targetState.Tag)
                    {
                        case 1: return new CtiCdtStateChange(18, 17, true, 74);
                        // Row id 84 with (1, 12, true) is shared by target 7 under origins 1, 4,
                        // 7, 11, 13, 16, 18 and the default branch, so RowId alone does not
                        // identify the origin-target pair.
                        case 7: return new CtiCdtStateChange(1, 12, true, 84);
                        case 9: return new CtiCdtStateChange(6, 16, false, 75);
                        case 13: return new CtiCdtStateChange(0, 1, true, 76);
                        case 18: return new CtiCdtStateChange(19, 12, true, 72);
                        case 20: return new CtiCdtStateChange(9, 12, false, 73);
                    }
                    // Leaving the inner switch without a return sends control to the fallback
                    // below.
                    break;

                case 4:
                    switch (status.targetState.Tag)
                    {
                        case 1: return new CtiCdtStateChange(18, 15, true, 50);
                        case 4: return new CtiCdtStateChange(7, 17, false, 49);
                        case 7: return new CtiCdtStateChange(1, 12, true, 84);
                        case 9: return new CtiCdtStateChange(6, 16, false, 54);
                        case 11: return new CtiCdtStateChange(6, 17, true, 52);
                        case 13: return new CtiCdtStateChange(0, 1, true, 55);
                        case 16: return new CtiCdtStateChange(8, 17, true, 51);
                        case 20: return new CtiCdtStateChange(9, 14, false, 53);
                    }
                    break;

                case 7:
                    switch (status.targetState.Tag)
                    {
                        case 7: return new CtiCdtStateChange(1, 12, true, 84);
                        case 9: return new CtiCdtStateChange(6, 11, true, 8);
                        // Row 85 is likewise shared by target 13 under origins 7, 13 and the
                        // default branch, while the other origins give target 13 their own row
                        // ids.
                        case 13: return new CtiCdtStateChange(0, 1, true, 85);
                        case 14: return new CtiCdtStateChange(8, 13, true, 9);
                        case 20: return new CtiCdtStateChange(9, 15, true, 10);
                    }
                    break;

                case 9:
                    switch (status.targetState.Tag)
                    {
                        // For origin 9 and target 7 the dropping decides. Tag 1 gives (1, 16,
                        // true, 14); any other dropping Tag gives (1, 12, true, 15).
                        case 7:
                            if (status.originDropping.Tag == 1)
                            {
                                return new CtiCdtStateChange(1, 16, true, 14);
                            }
                            return new CtiCdtStateChange(1, 12, true, 15);
                        case 9: return new CtiCdtStateChange(6, 17, false, 17);
                        case 13: return new CtiCdtStateChange(0, 1, true, 13);
                        case 14: return new CtiCdtStateChange(8, 13, false, 16);
                        case 17: return new CtiCdtStateChange(6, 11, false, 12);
                    }
                    break;

                case 11:
                    switch (status.targetState.Tag)
                    {
                        case 1: return new CtiCdtStateChange(18, 15, true, 42);
                        case 4: return new CtiCdtStateChange(7, 17, true, 44);
                        case 7: return new CtiCdtStateChange(1, 12, true, 84);
                        case 9: return new CtiCdtStateChange(6, 16, false, 46);
                        case 11: return new CtiCdtStateChange(6, 17, false, 43);
                        case 13: return new CtiCdtStateChange(0, 1, true, 47);
                        case 20: return new CtiCdtStateChange(9, 12, false, 45);
                    }
                    break;

                case 13:
                    switch (status.targetState.Tag)
                    {
                        case 7: return new CtiCdtStateChange(1, 12, true, 84);
                        case 13: return new CtiCdtStateChange(0, 1, true, 85);
                        case 14: return new CtiCdtStateChange(8, 13, true, 2);
                        case 15: return new CtiCdtStateChange(8, 13, true, 3);
                        case 16: return new CtiCdtStateChange(8, 13, true, 4);
                        case 18: return new CtiCdtStateChange(19, 15, true, 5);
                        case 20: return new CtiCdtStateChange(9, 15, true, 6);
                    }
                    break;

                case 14:
                    switch (status.targetState.Tag)
                    {
                        // Origin 14 to target 7 follows the same pattern as origin 9, with other
                        // values. Dropping Tag 1 gives reason 16 and row 20; any other Tag gives
                        // reason 14 and row 21.
                        case 7:
                            if (status.originDropping.Tag == 1)
                            {
                                return new CtiCdtStateChange(1, 16, true, 20);
                            }
                            return new CtiCdtStateChange(1, 14, true, 21);
                        case 9: return new CtiCdtStateChange(6, 14, false, 23);
                        case 13: return new CtiCdtStateChange(0, 1, true, 22);
                        case 14: return new CtiCdtStateChange(8, 17, false, 24);
                        case 15: return new CtiCdtStateChange(8, 11, false, 19);
                    }
                    break;

                case 15:
                    switch (status.targetState.Tag)
                    {
                        // Origin 15 does not use the shared row 84 for target 7; it returns reason
                        // 14 and row 35. No dropping check is made here.
                        case 7: return new CtiCdtStateChange(1, 14, true, 35);
                        case 13: return new CtiCdtStateChange(0, 1, true, 40);
                        case 14: return new CtiCdtStateChange(8, 16, false, 36);
                        case 15: return new CtiCdtStateChange(8, 17, false, 38);
                        case 16: return new CtiCdtStateChange(8, 11, false, 34);
                        case 18: return new CtiCdtStateChange(19, 15, true, 39);
                        case 20: return new CtiCdtStateChange(9, 14, false, 37);
                    }
                    break;

                case 16:
                    switch (status.targetState.Tag)
                    {
                        case 4: return new CtiCdtStateChange(7, 11, true, 58);
                        case 7: return new CtiCdtStateChange(1, 12, true, 84);
                        case 13: return new CtiCdtStateChange(0, 1, true, 62);
                        case 14: return new CtiCdtStateChange(8, 16, false, 61);
                        case 16: return new CtiCdtStateChange(8, 17, false, 59);
                        case 18: return new CtiCdtStateChange(19, 15, true, 57);
                        case 20: return new CtiCdtStateChange(9, 12, false, 60);
                    }
                    break;

                case 17:
                    switch (status.targetState.Tag)
                    {
                        case 1: return new CtiCdtStateChange(18, 15, true, 31);
                        // Origin 17 also returns its own row, 28, for target 7, though its code
                        // and reason match the shared (1, 12) entry.
                        case 7: return new CtiCdtStateChange(1, 12, true, 28);
                        case 9: return new CtiCdtStateChange(6, 16, false, 29);
                        case 11: return new CtiCdtStateChange(6, 11, false, 27);
                        case 13: return new CtiCdtStateChange(0, 1, true, 32);
                        case 17: return new CtiCdtStateChange(6, 17, false, 26);
                        case 20: return new CtiCdtStateChange(9, 12, false, 30);
                    }
                    break;

                case 18:
                    switch (status.targetState.Tag)
                    {
                        case 1: return new CtiCdtStateChange(18, 11, true, 78);
                        case 7: return new CtiCdtStateChange(1, 12, true, 84);
                        case 13: return new CtiCdtStateChange(0, 1, true, 82);
                        case 14: return new CtiCdtStateChange(8, 16, false, 81);
                        case 18: return new CtiCdtStateChange(19, 17, true, 79);
                        case 20: return new CtiCdtStateChange(9, 14, false, 80);
                    }
                    break;

                case 20:
                    switch (status.targetState.Tag)
                    {
                        case 1: return new CtiCdtStateChange(18, 11, true, 68);
                        // For origin 20 and target 7 the switch covers three cases. Dropping Tag 2
                        // gives reason 12 and row 65, and Tag 3 gives reason 14 and row 66. Every
                        // other Tag, including 1, falls to default and gives reason 16 and row 67.
                        // Tag 1 thus maps to reason 16 here, as it does under origins 9 and 14.
                        case 7:
                            switch (status.originDropping.Tag)
                            {
                                case 2: return new CtiCdtStateChange(1, 12, true, 65);
                                case 3: return new CtiCdtStateChange(1, 14, true, 66);
                                default: return new CtiCdtStateChange(1, 16, true, 67);
                            }
                        case 13: return new CtiCdtStateChange(0, 1, true, 70);
                        case 18: return new CtiCdtStateChange(19, 13, true, 69);
                        case 20: return new CtiCdtStateChange(9, 17, false, 64);
                    }
                    break;

                // Handles any origin Tag without its own case. Only targets 7 and 13 are mapped
                // here, and every other target reaches the fallback.
                default:
                    switch (status.targetState.Tag)
                    {
                        case 7: return new CtiCdtStateChange(1, 12, true, 84);
                        case 13: return new CtiCdtStateChange(0, 1, true, 85);
                    }
                    break;
            }

            // Fallback for any unmatched origin-target pair. No listed entry uses code -1 or row
            // id 0, so callers can detect a miss by either value. Send is false, so an unmatched
            // transition never requests sending.
            const int statusCode = -1;
            const int statusReason = -1;
            const bool send = false;
            const int rowId = 0;
            return new CtiCdtStateChange(statusCode, statusReason, send, rowId);
        }
    }
}
