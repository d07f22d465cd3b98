/*
 * Defines Transition, a fixed set of twenty-one cases, each represented by one shared instance
 * that carries an integer tag from 0 to 20. Callers get a case from its static property, such as
 * Transition.OnHold, and test it with the matching Is property or by reading Tag. Every Is
 * property reads Tag, which returns the readonly _tag set once by the internal constructor.
 * Equality, hashing and ordering use the tag alone, so cases sort in declaration order, from
 * Initiated up to InitiatedLeg2. ToString and the debugger view format the value through the F#
 * Core printf formatter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;

namespace C9StateMachine
    {
    /// <summary>
    /// The CompilationMapping SumType attribute marks this class as an F# union type, so F# code
    /// can pattern-match on its cases. The class is sealed, so the twenty-one cases below are the
    /// only shapes a Transition can take.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public sealed class Transition : IEquatable<Transition>, IStructuralEquatable, IComparable<Transition>,
        IComparable, IStructuralComparable
        {
        /// <summary>
        /// Case number from 0 to 20, fixed at construction. Every Is property, equality, hashing
        /// and ordering is computed from this one value.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _tag;

        /// <summary>
        /// One shared instance per case, built once when the type is initialised. The static
        /// properties return these instances instead of allocating, so each case needs only one
        /// object.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Transition _unique_Initiated = new Transition(0);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Transition _unique_Answered = new Transition(1);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Transition _unique_AcceptRemoteHold = new Transition(2);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Transition _unique_BargeIn = new Transition(3);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Transition _unique_AutoRelease = new Transition(4);

        /// <summary>
        /// The tags follow declaration order, and ordering relies on that order. Inserting a case
        /// in the middle renumbers every later case and changes how existing values sort.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Transition _unique_AutoReleaseLeg2 = new Transition(5);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Transition _unique_UserRelease = new Transition(6);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Transition _unique_UserReleaseLeg2 = new Transition(7);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Transition _unique_OnHold = new Transition(8);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Transition _unique_OnTransferPlaceHold = new Transition(9);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Transition _unique_OnTransferHold = new Transition(10);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Transition _unique_OnConferenceHold = new Transition(11);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Transition _unique_OnLargeConferenceHold = new Transition(12);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Transition _unique_ResumeLeg1 = new Transition(13);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Transition _unique_AddLeg2 = new Transition(14);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Transition _unique_IHold = new Transition(15);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Transition _unique_RemoteHold = new Transition(16);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Transition _unique_TimeOut = new Transition(17);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Transition _unique_Transferred = new Transition(18);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Transition _unique_TransferCancelled = new Transition(19);

        /// <summary>
        /// 20 is the highest tag. A new case added after this one should take 21 and needs its own
        /// field, static property and Is property, following the same pattern.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Transition _unique_InitiatedLeg2 = new Transition(20);

        /// <summary>
        /// The DynamicDependency attribute keeps this type's fields, properties and nested types
        /// from being removed by trimming, so reflection-based code, such as the F# formatter used
        /// by ToString, can still find them. The constructor is internal, so code outside the
        /// assembly can only reach the shared instances.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields |
                           DynamicallyAccessedMemberTypes.NonPublicFields |
                           DynamicallyAccessedMemberTypes.PublicNestedTypes |
                           DynamicallyAccessedMemberTypes.NonPublicNestedTypes |
                           DynamicallyAccessedMemberTypes.PublicProperties |
                           DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Transition))]
        [DebuggerNonUserCode]
        internal Transition(int _tag)
            {
            // Stores the case number. Nothing checks its range, so a caller inside the assembly
            // could build a value outside 0 to 20, and none of the Is properties would report true
            // for it.
            this._tag = _tag;
            }

        /// <summary>
        /// Returns the shared tag-0 instance. The other static case properties below follow the
        /// same pattern with their own tags.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static Transition Initiated
            {
            // The UnionCase attribute's number must match the tag of the instance returned, here
            // 0, so that F# code and this class agree on which case is which.
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
            get { return _unique_Initiated; }
            }

        /// <summary>
        /// True only for a value whose Tag is 0. Every Is property below compares Tag against the
        /// number of its case.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsInitiated
            {
            [DebuggerNonUserCode]
            get { return Tag == 0; }
            }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static Transition Answered
            {
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
            get { return _unique_Answered; }
            }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsAnswered
            {
            [DebuggerNonUserCode]
            get { return Tag == 1; }
            }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static Transition AcceptRemoteHold
            {
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
            get { return _unique_AcceptRemoteHold; }
            }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsAcceptRemoteHold
            {
            [DebuggerNonUserCode]
            get { return Tag == 2; }
            }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static Transition BargeIn
            {
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
            get { return _unique_BargeIn; }
            }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsBargeIn
            {
            [DebuggerNonUserCode]
            get { return Tag == 3; }
            }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static Transition AutoRelease
            {
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
            get { return _unique_AutoRelease; }
            }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsAutoRelease
            {
            [DebuggerNonUserCode]
            get { return Tag == 4; }
            }

        /// <summary>
        /// Tag 5. It is a separate case from AutoRelease (tag 4), so IsAutoRelease is false for it
        /// and the two values are not equal.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static Transition AutoReleaseLeg2
            {
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.UnionCase, 5)]
            get { return _unique_AutoReleaseLeg2; }
            }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsAutoReleaseLeg2
            {
            [DebuggerNonUserCode]
            get { return Tag == 5; }
            }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static Transition UserRelease
            {
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.UnionCase, 6)]
            get { return _unique_UserRelease; }
            }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsUserRelease
            {
            [DebuggerNonUserCode]
            get { return Tag == 6; }
            }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static Transition UserReleaseLeg2
            {
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.UnionCase, 7)]
            get { return _unique_UserReleaseLeg2; }
            }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsUserReleaseLeg2
            {
            [DebuggerNonUserCode]
            get { return Tag == 7; }
            }

        /// <summary>
        /// Tag 8. In an ordering it sorts after UserReleaseLeg2 (7) and before OnTransferPlaceHold
        /// (9).
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static Transition OnHold
            {
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.UnionCase, 8)]
            get { return _unique_OnHold; }
            }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsOnHold
            {
            [DebuggerNonUserCode]
            get { return Tag == 8; }
            }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static Transition OnTransferPlaceHold
            {
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.UnionCase, 9)]
            get { return _unique_OnTransferPlaceHold; }
            }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsOnTransferPlaceHold
            {
            [DebuggerNonUserCode]
            get { return Tag == 9; }
            }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static Transition OnTransferHold
            {
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.UnionCase, 10)]
            get { return _unique_OnTransferHold; }
            }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsOnTransferHold
            {
            [DebuggerNonUserCode]
            get { return Tag == 10; }
            }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static Transition OnConferenceHold
            {
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.UnionCase, 11)]
            get { return _unique_OnConferenceHold; }
            }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsOnConferenceHold
            {
            [DebuggerNonUserCode]
            get { return Tag == 11; }
            }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static Transition OnLargeConferenceHold
            {
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.UnionCase, 12)]
            get { return _unique_OnLargeConferenceHold; }
            }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsOnLargeConferenceHold
            {
            [DebuggerNonUserCode]
            get { return Tag == 12; }
            }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static Transition ResumeLeg1
            {
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.UnionCase, 13)]
            get { return _unique_ResumeLeg1; }
            }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsResumeLeg1
            {
            [DebuggerNonUserCode]
            get { return Tag == 13; }
            }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static Transition AddLeg2
            {
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.UnionCase, 14)]
            get { return _unique_AddLeg2; }
            }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsAddLeg2
            {
            [DebuggerNonUserCode]
            get { return Tag == 14; }
            }

        /// <summary>
        /// Tag 15. It is a separate case from RemoteHold (16) and OnHold (8). Each Is property
        /// matches exactly one tag, so IsIHold is false for both of those.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static Transition IHold
            {
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.UnionCase, 15)]
            get { return _unique_IHold; }
            }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsIHold
            {
            [DebuggerNonUserCode]
            get { return Tag == 15; }
            }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static Transition RemoteHold
            {
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.UnionCase, 16)]
            get { return _unique_RemoteHold; }
            }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsRemoteHold
            {
            [DebuggerNonUserCode]
            get { return Tag == 16; }
            }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static Transition TimeOut
            {
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.UnionCase, 17)]
            get { return _unique_TimeOut; }
            }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsTimeOut
            {
            [DebuggerNonUserCode]
            get { return Tag == 17; }
            }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static Transition Transferred
            {
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.UnionCase, 18)]
            get { return _unique_Transferred; }
            }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsTransferred
            {
            [DebuggerNonUserCode]
            get { return Tag == 18; }
            }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static Transition TransferCancelled
            {
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.UnionCase, 19)]
            get { return _unique_TransferCancelled; }
            }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsTransferCancelled
            {
            [DebuggerNonUserCode]
            get { return Tag == 19; }
            }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static Transition InitiatedLeg2
            {
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.UnionCase, 20)]
            get { return _unique_InitiatedLeg2; }
            }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsInitiatedLeg2
            {
            [DebuggerNonUserCode]
            get { return Tag == 20; }
            }

        /// <summary>
        /// Public view of _tag. Code can switch on this number instead of checking the Is
        /// properties one by one, but the numbers change if cases are reordered.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag
            {
            [DebuggerNonUserCode]
            get { return _tag; }
            }

        /// <summary>
        /// The DebuggerDisplay attribute on the class calls this method, and its nq option shows
        /// the result without quotes. It uses the "%+0.8A" format of the F# Core library instead of
        /// ToString's "%+A".
        /// </summary>
        [SpecialName]
        [DebuggerNonUserCode]
        internal object __DebugDisplay()
            {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<Transition, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
            }

        /// <summary>
        /// Formats the value with the F# Core "%+A" structured formatter, which prints a union case
        /// that has no fields as its case name. A new PrintfFormat is built on every call.
        /// </summary>
        public override string ToString()
            {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<Transition, string>, Unit, string, string, Transition>("%+A")).Invoke(this);
            }

        /// <summary>
        /// Orders by tag, so cases sort in declaration order. The result is the tag difference,
        /// which stays between -20 and 20, so the subtraction cannot overflow. Example:
        /// Answered.CompareTo(TimeOut) gives 1 - 17 = -16, a negative result, so Answered sorts
        /// first.
        /// </summary>
        public int CompareTo(Transition obj)
            {
            if (this == null)
                return obj != null ? -1 : 0;
            // A non-null argument is compared by tag. A null argument falls through to return 1,
            // so any instance sorts after null.
            if (obj != null)
                {
                int thisTag = _tag;
                int otherTag = obj._tag;
                if (thisTag != otherTag)
                    return thisTag - otherTag;
                return 0;
                }
            return 1;
            }

        /// <summary>
        /// The cast throws InvalidCastException if the argument is not a Transition, so sorting a
        /// mixed list of objects fails instead of ordering by type. A null argument casts to a null
        /// Transition and compares as greater, as above.
        /// </summary>
        public int CompareTo(object obj)
            {
            return CompareTo((Transition)obj);
            }

        /// <summary>
        /// Applies the same tag ordering as the typed overload and does not use comp, so a
        /// structural comparer passed in cannot change the order. A non-Transition argument throws
        /// at the cast on the first line.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
            {
            // The cast result is kept in a local, and its _tag is read below. The repeated casts
            // in the checks yield the same reference.
            Transition transition = (Transition)obj;
            if (this == null)
                return (Transition)obj != null ? -1 : 0;
            if ((Transition)obj != null)
                {
                int thisTag = _tag;
                int otherTag = transition._tag;
                if (thisTag != otherTag)
                    return thisTag - otherTag;
                return 0;
                }
            return 1;
            }

        /// <summary>
        /// Does not use comp. The hash is the tag itself, so hashes run from 0 to 20 and equal
        /// cases always hash alike; for example, OnHold hashes to 8.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
            {
            if (this == null)
                return 0;
            return _tag;
            }

        /// <summary>
        /// Routes through the structural overload with the F# generic equality comparer. Because
        /// that overload ignores its comparer, the result is again just the tag.
        /// </summary>
        public sealed override int GetHashCode()
            {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

        /// <summary>
        /// Equal exactly when the tags match, and comp is not used. Comparing tags rather than
        /// references means a second instance with the same tag, for example one built inside the
        /// assembly, still counts as equal to the shared instance.
        /// </summary>
        public bool Equals(Transition obj, IEqualityComparer comp)
            {
            if (this == null)
                return obj == null;
            if (obj != null)
                {
                int thisTag = _tag;
                int otherTag = obj._tag;
                return thisTag == otherTag;
                }
            return false;
            }

        /// <summary>
        /// Any object that is not a Transition, including null, makes the as-cast yield null, so
        /// the method returns false without throwing.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
            {
            Transition transition;
            if ((transition = obj as Transition) != null)
                return Equals(transition, comp);
            return false;
            }

        /// <summary>
        /// Typed equality, the one that generic collections call through IEquatable. Like the
        /// structural overload, it compares tags, and a null argument gives false.
        /// </summary>
        public bool Equals(Transition obj)
            {
            if (this == null)
                return obj == null;
            if (obj != null)
                {
                int thisTag = _tag;
                int otherTag = obj._tag;
                return thisTag == otherTag;
                }
            return false;
            }

        /// <summary>
        /// An argument of another type, or null, returns false. A Transition argument goes to the
        /// typed Equals, so this method and GetHashCode both depend only on the tag, as hash-based
        /// collections require.
        /// </summary>
        public sealed override bool Equals(object obj)
            {
            Transition transition;
            if ((transition = obj as Transition) != null)
                return Equals(transition);
            return false;
            }
        }
    }
