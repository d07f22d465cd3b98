/*
 * Records the conditions around a state change: the intercom state before the change, plus six
 * flags. Those flags cover whether this party is talking or holds the channel, whether the link is
 * peer to peer, and whether others are present, hold the channel or are talking. Values are set in
 * the constructor and read through the properties, whose Field indices 0 to 6 give the record's
 * field order. Equality and hashing use all seven fields. Ordering compares the previous state,
 * then the talking flag, and leaves ties to PreconditionComparison.StatePreconditionComparers.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;

namespace C9StateMachine
{
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class StatePreconditions : IEquatable<global::C9StateMachine.StatePreconditions>, IStructuralEquatable, IComparable<global::C9StateMachine.StatePreconditions>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// The backing fields are internal and not readonly, but the public properties have getters
        /// only. Outside this assembly the values cannot change after construction.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal IntercomState StateBeforeChange;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool TalkingFlag;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool ChannelFlag;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool PeerFlag;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool OthersFlag;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool OthersChannelFlag;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool OthersTalkingFlag;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public IntercomState PreviousState
        {
            [DebuggerNonUserCode]
            get
            {
                return this.StateBeforeChange;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public bool IAmTalking
        {
            [DebuggerNonUserCode]
            get
            {
                return this.TalkingFlag;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public bool IHaveChannel
        {
            [DebuggerNonUserCode]
            get
            {
                return this.ChannelFlag;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public bool IsP2P
        {
            [DebuggerNonUserCode]
            get
            {
                return this.PeerFlag;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public bool Others
        {
            [DebuggerNonUserCode]
            get
            {
                return this.OthersFlag;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public bool OthersHaveChannel
        {
            [DebuggerNonUserCode]
            get
            {
                return this.OthersChannelFlag;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public bool OthersTalking
        {
            [DebuggerNonUserCode]
            get
            {
                return this.OthersTalkingFlag;
            }
        }

        /// <summary>
        /// Arguments are stored positionally. Six parameters share the bool type, so swapping two
        /// of them still compiles but stores the wrong flags.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::C9StateMachine.StatePreconditions))]
        public StatePreconditions(IntercomState previousState, bool iAmTalking, bool iHaveChannel, bool isP2P, bool others, bool othersHaveChannel, bool othersTalking)
        {
            this.StateBeforeChange = previousState;
            this.TalkingFlag = iAmTalking;
            this.ChannelFlag = iHaveChannel;
            this.PeerFlag = isP2P;
            this.OthersFlag = others;
            this.OthersChannelFlag = othersHaveChannel;
            this.OthersTalkingFlag = othersTalking;
        }

        /// <summary>
        /// Structured %A formatting prints each field name with its value.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<global::C9StateMachine.StatePreconditions, string>>(new PrintfFormat<FSharpFunc<global::C9StateMachine.StatePreconditions, string>, Unit, string, string, global::C9StateMachine.StatePreconditions>("%+A")).Invoke(this);
        }

        /// <summary>
        /// A null argument ranks below any instance. The previous state decides first by tag order,
        /// so Idle (2) sorts before Offline (5) whatever the flags are.
        /// </summary>
        public int CompareTo(global::C9StateMachine.StatePreconditions obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int num = this.StateBeforeChange.CompareTo((object)obj.StateBeforeChange, LanguagePrimitives.GenericComparer);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    // Flags become 0 or 1 before comparison, so a record that is not talking sorts
                    // before one that is.
                    int num2 = LanguagePrimitives.GenericComparer.Compare(this.TalkingFlag ? 1 : 0, obj.TalkingFlag ? 1 : 0);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    if (num2 > 0)
                    {
                        return num2;
                    }
                    // When state and talking flag tie, the helper's result is returned unchanged;
                    // the third argument is passed as null.
                    return global::PreconditionComparison.StatePreconditionComparers.CompareStatePreconditionsGeneric(this, obj, null);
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
        /// The cast throws InvalidCastException for an object of another type.
        /// </summary>
        public int CompareTo(object obj)
        {
            return this.CompareTo((global::C9StateMachine.StatePreconditions)obj);
        }

        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            global::C9StateMachine.StatePreconditions statePreconditions = (global::C9StateMachine.StatePreconditions)obj;
            if (this != null)
            {
                if ((global::C9StateMachine.StatePreconditions)obj != null)
                {
                    // The comparer is passed on to IntercomState.CompareTo, which ignores it.
                    int num = this.StateBeforeChange.CompareTo(statePreconditions.StateBeforeChange, comp);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    // The talking difference is computed directly: false against true gives 0 - 1
                    // = -1.
                    int num2 = (this.TalkingFlag ? 1 : 0) - (statePreconditions.TalkingFlag ? 1 : 0);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    if (num2 > 0)
                    {
                        return num2;
                    }
                    // This path calls CompareStatePreconditions, not the Generic variant used by
                    // the typed CompareTo.
                    return global::PreconditionComparison.StatePreconditionComparers.CompareStatePreconditions(this, statePreconditions, null);
                }
                else
                {
                    return 1;
                }
            }
            else if ((global::C9StateMachine.StatePreconditions)obj != null)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Mixes the flags in reverse field order, then the previous state's hash (its tag) last.
        /// Each step adds the flag's 0 or 1, num shifted left 6 and num shifted right 2, and a
        /// fixed constant. With every flag false, the first step gives -1640531527 + (0 + 0 + 0) =
        /// -1640531527.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                num = -1640531527 + ((this.OthersTalkingFlag ? 1 : 0) + ((num << 6) + (num >> 2)));
                num = -1640531527 + ((this.OthersChannelFlag ? 1 : 0) + ((num << 6) + (num >> 2)));
                num = -1640531527 + ((this.OthersFlag ? 1 : 0) + ((num << 6) + (num >> 2)));
                num = -1640531527 + ((this.PeerFlag ? 1 : 0) + ((num << 6) + (num >> 2)));
                num = -1640531527 + ((this.ChannelFlag ? 1 : 0) + ((num << 6) + (num >> 2)));
                num = -1640531527 + ((this.TalkingFlag ? 1 : 0) + ((num << 6) + (num >> 2)));
                return -1640531527 + (this.StateBeforeChange.GetHashCode(comp) + ((num << 6) + (num >> 2)));
            }
            return 0;
        }

        /// <summary>
        /// Uses F#'s generic equality comparer, which reaches IntercomState's hash unchanged.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// The comparer is used only for the previous state; flags are compared directly. The same
        /// seven fields feed the hash, so equal records hash alike.
        /// </summary>
        public bool Equals(global::C9StateMachine.StatePreconditions obj, global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    return this.StateBeforeChange.Equals(obj.StateBeforeChange, comp) && this.TalkingFlag == obj.TalkingFlag && this.ChannelFlag == obj.ChannelFlag && this.PeerFlag == obj.PeerFlag && this.OthersFlag == obj.OthersFlag && this.OthersChannelFlag == obj.OthersChannelFlag && this.OthersTalkingFlag == obj.OthersTalkingFlag;
                }
                else
                {
                    return false;
                }
            }
            return obj == null;
        }

        /// <summary>
        /// A null or a differently typed argument returns false rather than throwing.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            global::C9StateMachine.StatePreconditions x = this;
            global::C9StateMachine.StatePreconditions statePreconditions;
            return ((statePreconditions = (obj as global::C9StateMachine.StatePreconditions)) != null) && x.Equals(statePreconditions, comp);
        }

        /// <summary>
        /// Compares all seven fields, in the same order as the comparer-taking overload.
        /// </summary>
        public bool Equals(global::C9StateMachine.StatePreconditions obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    return this.StateBeforeChange.Equals(obj.StateBeforeChange) && this.TalkingFlag == obj.TalkingFlag && this.ChannelFlag == obj.ChannelFlag && this.PeerFlag == obj.PeerFlag && this.OthersFlag == obj.OthersFlag && this.OthersChannelFlag == obj.OthersChannelFlag && this.OthersTalkingFlag == obj.OthersTalkingFlag;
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
            global::C9StateMachine.StatePreconditions statePreconditions;
            return (statePreconditions = (obj as global::C9StateMachine.StatePreconditions)) != null && this.Equals(statePreconditions);
        }
    }
}
