/*
 * RingDownState models a closed set of eleven ring-down line states, each one a shared instance
 * told apart only by an integer tag from 0 to 10. Callers get states through the static properties
 * and test them with the IsX properties or by switching on Tag. Equality, hashing and ordering
 * read nothing but the tag, so two instances with the same tag act as the same state. It also
 * implements IConnectionState, which maps these states onto broader connection-state questions:
 * three ringing states collapse into one "Ring" answer, and the "IBusy" answer is always false.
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
    /// The F# CompilationMapping attribute marks this as a sum type, so F# reflection and %A
    /// formatting treat each tag as a named case. DebuggerDisplay routes the debugger view through
    /// __DebugDisplay.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public sealed class RingDownState : IEquatable<RingDownState>, IStructuralEquatable, IComparable<RingDownState>, IComparable, IStructuralComparable, IConnectionState
    {
        /// <summary>
        /// This is the only instance state. For the shown instances it runs from 0 to 10, and every
        /// comparison, hash and IsX test reads it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _tag;

        /// <summary>
        /// The singletons are built once during static initialisation. Their tag order,
        /// alphabetical by case name, is also the sort order used by CompareTo, so renumbering them
        /// changes how states sort.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly RingDownState _unique_AllBusy = new RingDownState(0);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly RingDownState _unique_GRing = new RingDownState(1);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly RingDownState _unique_Idle = new RingDownState(2);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly RingDownState _unique_IHold = new RingDownState(3);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly RingDownState _unique_Invalid = new RingDownState(4);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly RingDownState _unique_IRing = new RingDownState(5);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly RingDownState _unique_Offline = new RingDownState(6);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly RingDownState _unique_PRing = new RingDownState(7);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly RingDownState _unique_UBusy = new RingDownState(8);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly RingDownState _unique_UHold = new RingDownState(9);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly RingDownState _unique_URing = new RingDownState(10);

        /// <summary>
        /// The property returns the shared instance rather than a new object, so reference checks
        /// against it hold for values obtained this way.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static RingDownState AllBusy
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
            [DebuggerNonUserCode]
            get
            {
                return _unique_AllBusy;
            }
        }

        /// <summary>
        /// Each IsX property compares Tag with its case number. It stays correct for any instance
        /// carrying that tag, not only the singleton.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsAllBusy
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 0;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static RingDownState GRing
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
            [DebuggerNonUserCode]
            get
            {
                return _unique_GRing;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsGRing
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 1;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static RingDownState Idle
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
            [DebuggerNonUserCode]
            get
            {
                return _unique_Idle;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsIdle
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 2;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static RingDownState IHold
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
            [DebuggerNonUserCode]
            get
            {
                return _unique_IHold;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsIHold
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 3;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static RingDownState Invalid
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
            [DebuggerNonUserCode]
            get
            {
                return _unique_Invalid;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsInvalid
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 4;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static RingDownState IRing
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 5)]
            [DebuggerNonUserCode]
            get
            {
                return _unique_IRing;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsIRing
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 5;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static RingDownState Offline
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 6)]
            [DebuggerNonUserCode]
            get
            {
                return _unique_Offline;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsOffline
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 6;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static RingDownState PRing
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 7)]
            [DebuggerNonUserCode]
            get
            {
                return _unique_PRing;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsPRing
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 7;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static RingDownState UBusy
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 8)]
            [DebuggerNonUserCode]
            get
            {
                return _unique_UBusy;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsUBusy
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 8;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static RingDownState UHold
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 9)]
            [DebuggerNonUserCode]
            get
            {
                return _unique_UHold;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsUHold
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 9;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static RingDownState URing
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 10)]
            [DebuggerNonUserCode]
            get
            {
                return _unique_URing;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsURing
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 10;
            }
        }

        /// <summary>
        /// The constructor is internal, so code in this assembly could make extra instances;
        /// tag-based Equals keeps them equal to the singletons. DynamicDependency keeps fields,
        /// properties and nested types from being trimmed, because the reflection-based %A printing
        /// needs them.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(RingDownState))]
        [DebuggerNonUserCode]
        internal RingDownState(int _tag)
        {
            this._tag = _tag;
        }

        /// <summary>
        /// Tag is the value to switch on when handling all eleven states.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag
        {
            [DebuggerNonUserCode]
            get
            {
                return _tag;
            }
        }

        /// <summary>
        /// The DebuggerDisplay attribute calls this. %+0.8A asks for the structured %A layout with
        /// an extra width and precision setting, returned as a string.
        /// </summary>
        [SpecialName]
        [DebuggerNonUserCode]
        internal object __DebugDisplay()
        {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<RingDownState, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
        }

        /// <summary>
        /// %A formats through F# reflection, so the result is the case name, for example "Idle" for
        /// tag 2.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<RingDownState, string>, Unit, string, string, RingDownState>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Ordering is by tag, and a null argument sorts before any state. The subtraction cannot
        /// overflow because tags stay between 0 and 10. For example, GRing.CompareTo(PRing) returns
        /// 1 - 7 = -6, and URing.CompareTo(AllBusy) returns 10.
        /// </summary>
        public int CompareTo(RingDownState obj)
        {
            if ((object)this == obj)
            {
                return 0;
            }
            if ((object)this == null)
            {
                return -1;
            }
            if ((object)obj == null)
            {
                return 1;
            }
            int tag = _tag;
            int tag2 = obj._tag;
            // Equal tags from two distinct instances still compare as equal, matching Equals.
            if (tag == tag2)
            {
                return 0;
            }
            return tag - tag2;
        }

        /// <summary>
        /// The cast throws InvalidCastException for objects of any other type. A null argument
        /// passes the cast and yields 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((RingDownState)obj);
        }

        /// <summary>
        /// The comparer argument is never used because tags are plain ints. The cast comes before
        /// the reference check, so a non-RingDownState argument throws before any comparison.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            RingDownState ringDownState = (RingDownState)obj;
            if ((object)this == obj)
            {
                return 0;
            }
            if ((object)this == null)
            {
                return -1;
            }
            if ((object)ringDownState == null)
            {
                return 1;
            }
            int tag = _tag;
            int tag2 = ringDownState._tag;
            if (tag == tag2)
            {
                return 0;
            }
            return tag - tag2;
        }

        /// <summary>
        /// The hash is the tag itself, so values range from 0 to 10 and equal states always hash
        /// alike. The comparer is ignored.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            return (this == null) ? 0 : _tag;
        }

        /// <summary>
        /// This delegates to the comparer overload with F#'s generic equality comparer, which that
        /// overload does not consult.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// A reference match returns true at once. Otherwise two non-null instances are equal
        /// exactly when their tags match, and a null argument gives false.
        /// </summary>
        public bool Equals(RingDownState obj, IEqualityComparer comp)
        {
            if ((object)this != obj)
            {
                if ((object)this == null)
                {
                    return false;
                }
                if ((object)obj == null)
                {
                    return false;
                }
                return _tag == obj._tag;
            }
            return true;
        }

        /// <summary>
        /// The as-cast turns an argument of another type into null, which then yields false rather
        /// than throwing.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            RingDownState ringDownState = this;
            RingDownState ringDownState2 = obj as RingDownState;
            return ringDownState?.Equals(ringDownState2, comp) ?? false;
        }

        /// <summary>
        /// Offline (6) is the only case reported as offline.
        /// </summary>
        bool IConnectionState.IsConnectionStateOffline
        {
            get
            {
                return Tag == 6;
            }
        }

        /// <summary>
        /// Idle (2) is the only case reported as idle.
        /// </summary>
        bool IConnectionState.IsConnectionStateIdle
        {
            get
            {
                return Tag == 2;
            }
        }

        /// <summary>
        /// No RingDownState case maps to IBusy, so this answer is constant. The nearest cases,
        /// UBusy and AllBusy, report through their own members.
        /// </summary>
        bool IConnectionState.IsConnectionStateIBusy
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Only UBusy (8) answers true here.
        /// </summary>
        bool IConnectionState.IsConnectionStateUBusy
        {
            get
            {
                return Tag == 8;
            }
        }

        /// <summary>
        /// Only AllBusy (0) answers true here.
        /// </summary>
        bool IConnectionState.IsConnectionStateAllBusy
        {
            get
            {
                return Tag == 0;
            }
        }

        /// <summary>
        /// Three cases collapse into the single ringing answer: GRing (1), IRing (5) and PRing (7).
        /// URing (10) is not among them. For example, IRing gives true and URing gives false here.
        /// </summary>
        bool IConnectionState.IsConnectionStateRing
        {
            get
            {
                switch (Tag)
                {
                    default:
                        return false;
                    case 5:
                    case 7:
                    case 1:
                        return true;
                }
            }
        }

        /// <summary>
        /// URing (10) is reported as "Rung" instead of "Ring", so the two connection-state answers
        /// never overlap.
        /// </summary>
        bool IConnectionState.IsConnectionStateRung
        {
            get
            {
                return Tag == 10;
            }
        }

        /// <summary>
        /// Only IHold (3) answers true here.
        /// </summary>
        bool IConnectionState.IsConnectionStateIHold
        {
            get
            {
                return Tag == 3;
            }
        }

        /// <summary>
        /// Only UHold (9) answers true here, mirroring the IHold mapping above.
        /// </summary>
        bool IConnectionState.IsConnectionStateUHold
        {
            get
            {
                return Tag == 9;
            }
        }

        /// <summary>
        /// The rule is the same as the comparer overload: reference identity first, then tag
        /// equality, and false for null. This keeps both Equals paths consistent with GetHashCode.
        /// </summary>
        public bool Equals(RingDownState obj)
        {
            if ((object)this != obj)
            {
                if ((object)this == null)
                {
                    return false;
                }
                if ((object)obj == null)
                {
                    return false;
                }
                return _tag == obj._tag;
            }
            return true;
        }

        /// <summary>
        /// The as-cast sends non-RingDownState arguments into the typed overload as null, which
        /// returns false.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            return Equals(obj as RingDownState);
        }
    }
}
