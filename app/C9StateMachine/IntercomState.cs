/*
 * Represents an intercom connection state as an F# union with eight cases that carry no data. Each
 * case is one shared instance, created once in a static field and tagged 0 to 7. Callers get cases
 * through the static properties and test them through the Is properties or Tag. The explicit
 * IConnectionState members turn tags into the yes/no questions that interface asks. Equality,
 * hashing and ordering all reduce to the integer tag, so instances with the same tag are equal,
 * hash alike and compare as zero.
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
    /// Cases are ordered by tag: AllBusy 0, IBusy 1, Idle 2, Invalid 3, IRing 4, Offline 5, UBusy
    /// 6, URing 7. A new case needs its own tag, a matching static instance and a matching Is
    /// property, or the tag-based tests below stop lining up.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public sealed class IntercomState : IEquatable<global::C9StateMachine.IntercomState>, IStructuralEquatable, IComparable<global::C9StateMachine.IntercomState>, IComparable, IStructuralComparable, IConnectionState
    {
        /// <summary>
        /// Feeds the debugger view with structured %A formatting at 0.8 precision. The format is
        /// run through F# printf each time the value is displayed.
        /// </summary>
        [SpecialName]
        [DebuggerNonUserCode]
        internal object __DebugDisplay()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<global::C9StateMachine.IntercomState, string>>(new PrintfFormat<FSharpFunc<global::C9StateMachine.IntercomState, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
        }

        /// <summary>
        /// Structured %A formatting prints the case name for a case without fields, so
        /// IntercomState.Idle gives Idle.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<global::C9StateMachine.IntercomState, string>>(new PrintfFormat<FSharpFunc<global::C9StateMachine.IntercomState, string>, Unit, string, string, global::C9StateMachine.IntercomState>("%+A")).Invoke(this);
        }

        /// <summary>
        /// A null argument ranks below any instance; two nulls compare equal. Otherwise the result
        /// is the tag difference. For example, Idle (2) against Offline (5) gives 2 - 5 = -3, so
        /// only the sign should be relied on.
        /// </summary>
        public int CompareTo(global::C9StateMachine.IntercomState obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int tag = this._tag;
                    int tag2 = obj._tag;
                    if (tag == tag2)
                    {
                        return 0;
                    }
                    return tag - tag2;
                }
                else
                {
                    return 1;
                }
            }
            else if (obj != null)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// The cast throws InvalidCastException for an object of another type. A null argument
        /// casts to null and so returns 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return this.CompareTo((global::C9StateMachine.IntercomState)obj);
        }

        /// <summary>
        /// The comparer is never consulted; the result matches the typed CompareTo, tag difference
        /// included.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            global::C9StateMachine.IntercomState intercomState = (global::C9StateMachine.IntercomState)obj;
            if (this != null)
            {
                if ((global::C9StateMachine.IntercomState)obj != null)
                {
                    int tag = this._tag;
                    int tag2 = intercomState._tag;
                    if (tag == tag2)
                    {
                        return 0;
                    }
                    return tag - tag2;
                }
                else
                {
                    return 1;
                }
            }
            else if ((global::C9StateMachine.IntercomState)obj != null)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// The hash is the tag itself and the comparer is ignored. Cases equal under Equals
        /// therefore always hash alike.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                return this._tag;
            }
            return 0;
        }

        /// <summary>
        /// Passes F#'s generic equality comparer, which the overload above ignores, so the hash is
        /// still just the tag.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Equality is tag equality; the comparer plays no part.
        /// </summary>
        public bool Equals(global::C9StateMachine.IntercomState obj, global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int tag = this._tag;
                    int tag2 = obj._tag;
                    return tag == tag2;
                }
                else
                {
                    return false;
                }
            }
            return obj == null;
        }

        /// <summary>
        /// The as-cast makes a null or a differently typed argument return false instead of
        /// throwing, unlike CompareTo(object).
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            global::C9StateMachine.IntercomState x = this;
            global::C9StateMachine.IntercomState intercomState;
            return ((intercomState = (obj as global::C9StateMachine.IntercomState)) != null) && x.Equals(intercomState, comp);
        }

        /// <summary>
        /// These explicit members are visible only through IConnectionState. Invalid (tag 3)
        /// answers false to every one of them.
        /// </summary>
        bool IConnectionState.IsConnectionStateOffline
        {
            get
            {
                return this.Tag == 5;
            }
        }

        bool IConnectionState.IsConnectionStateIdle
        {
            get
            {
                return this.Tag == 2;
            }
        }

        /// <summary>
        /// IBusy (tag 1) answers this question.
        /// </summary>
        bool IConnectionState.IsConnectionStateIBusy
        {
            get
            {
                return this.Tag == 1;
            }
        }

        /// <summary>
        /// UBusy (tag 6) answers this question.
        /// </summary>
        bool IConnectionState.IsConnectionStateUBusy
        {
            get
            {
                return this.Tag == 6;
            }
        }

        bool IConnectionState.IsConnectionStateAllBusy
        {
            get
            {
                return this.Tag == 0;
            }
        }

        /// <summary>
        /// Ring is answered by the IRing case, tag 4.
        /// </summary>
        bool IConnectionState.IsConnectionStateRing
        {
            get
            {
                return this.Tag == 4;
            }
        }

        /// <summary>
        /// Rung is answered by the URing case, tag 7.
        /// </summary>
        bool IConnectionState.IsConnectionStateRung
        {
            get
            {
                return this.Tag == 7;
            }
        }

        /// <summary>
        /// No case stands for a hold, so both hold questions are false for every instance.
        /// </summary>
        bool IConnectionState.IsConnectionStateIHold
        {
            get
            {
                return false;
            }
        }

        bool IConnectionState.IsConnectionStateUHold
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Compares tags only. Because cases are shared instances, this agrees with reference
        /// equality for values taken from the static properties.
        /// </summary>
        public bool Equals(global::C9StateMachine.IntercomState obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    return this._tag == obj._tag;
                }
                else
                {
                    return false;
                }
            }
            return obj == null;
        }

        /// <summary>
        /// A null or a differently typed argument returns false.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            global::C9StateMachine.IntercomState intercomState;
            return (intercomState = (obj as global::C9StateMachine.IntercomState)) != null && this.Equals(intercomState);
        }

        /// <summary>
        /// Each static accessor returns the same shared instance every time. The UnionCase index on
        /// the getter equals the tag stored in that instance.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static global::C9StateMachine.IntercomState AllBusy
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
            [DebuggerNonUserCode]
            get
            {
                return global::C9StateMachine.IntercomState._unique_AllBusy;
            }
        }

        /// <summary>
        /// Each Is property compares Tag with its case's number. This is equivalent to calling
        /// Equals with the matching static case.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public bool IsAllBusy
        {
            [DebuggerNonUserCode]
            get
            {
                return this.Tag == 0;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public static global::C9StateMachine.IntercomState IBusy
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
            [DebuggerNonUserCode]
            get
            {
                return global::C9StateMachine.IntercomState._unique_IBusy;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsIBusy
        {
            [DebuggerNonUserCode]
            get
            {
                return this.Tag == 1;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static global::C9StateMachine.IntercomState Idle
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
            [DebuggerNonUserCode]
            get
            {
                return global::C9StateMachine.IntercomState._unique_Idle;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public bool IsIdle
        {
            [DebuggerNonUserCode]
            get
            {
                return this.Tag == 2;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public static global::C9StateMachine.IntercomState Invalid
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
            [DebuggerNonUserCode]
            get
            {
                return global::C9StateMachine.IntercomState._unique_Invalid;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public bool IsInvalid
        {
            [DebuggerNonUserCode]
            get
            {
                return this.Tag == 3;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static global::C9StateMachine.IntercomState IRing
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
            [DebuggerNonUserCode]
            get
            {
                return global::C9StateMachine.IntercomState._unique_IRing;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsIRing
        {
            [DebuggerNonUserCode]
            get
            {
                return this.Tag == 4;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public static global::C9StateMachine.IntercomState Offline
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 5)]
            [DebuggerNonUserCode]
            get
            {
                return global::C9StateMachine.IntercomState._unique_Offline;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsOffline
        {
            [DebuggerNonUserCode]
            get
            {
                return this.Tag == 5;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public static global::C9StateMachine.IntercomState UBusy
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 6)]
            [DebuggerNonUserCode]
            get
            {
                return global::C9StateMachine.IntercomState._unique_UBusy;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsUBusy
        {
            [DebuggerNonUserCode]
            get
            {
                return this.Tag == 6;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public static global::C9StateMachine.IntercomState URing
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 7)]
            [DebuggerNonUserCode]
            get
            {
                return global::C9StateMachine.IntercomState._unique_URing;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public bool IsURing
        {
            [DebuggerNonUserCode]
            get
            {
                return this.Tag == 7;
            }
        }

        /// <summary>
        /// _tag is the single value read by every case test, equality check, hash and comparison.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag
        {
            [DebuggerNonUserCode]
            get
            {
                return this._tag;
            }
        }

        /// <summary>
        /// Readonly, and set only in the constructor.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _tag;

        /// <summary>
        /// Created once during type initialization; the accessors hand these instances out rather
        /// than building new ones.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly global::C9StateMachine.IntercomState _unique_AllBusy = new global::C9StateMachine.IntercomState(0);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly global::C9StateMachine.IntercomState _unique_IBusy = new global::C9StateMachine.IntercomState(1);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly global::C9StateMachine.IntercomState _unique_Idle = new global::C9StateMachine.IntercomState(2);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly global::C9StateMachine.IntercomState _unique_Invalid = new global::C9StateMachine.IntercomState(3);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly global::C9StateMachine.IntercomState _unique_IRing = new global::C9StateMachine.IntercomState(4);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly global::C9StateMachine.IntercomState _unique_Offline = new global::C9StateMachine.IntercomState(5);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly global::C9StateMachine.IntercomState _unique_UBusy = new global::C9StateMachine.IntercomState(6);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly global::C9StateMachine.IntercomState _unique_URing = new global::C9StateMachine.IntercomState(7);

        /// <summary>
        /// Internal, so only this assembly can build instances. A tag outside 0 to 7 would match no
        /// Is property and no interface question. DynamicDependency tells the trimmer to keep the
        /// listed fields, properties and nested types.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::C9StateMachine.IntercomState))]
        [DebuggerNonUserCode]
        internal IntercomState(int _tag)
        {
            this._tag = _tag;
        }
    }
}
