/*
 * Holds an immutable snapshot of a previous IntercomState and seven boolean flags, and gives it
 * value semantics for equality, hashing, ordering and printing. The constructor copies each
 * argument into an internal field, and read-only properties expose them. Ordering compares the
 * previous state, then FarendCh, then FarendEst, and hands any remaining tie to
 * SipIntercomComparers. Hashing and comparer-based equality also go through SipIntercomComparers,
 * while plain Equals compares all eight fields itself.
 */
using System;
using System.Collections;
using System.Diagnostics;
using Microsoft.FSharp.Core;
using System.Diagnostics.CodeAnalysis;
using PreconditionComparison;

namespace C9StateMachine
{
    [Serializable]
    public sealed class SipIntercomStatePreconditions : IEquatable<SipIntercomStatePreconditions>, IStructuralEquatable, IComparable<SipIntercomStatePreconditions>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Backing fields are hidden from the debugger, so watch windows show only the matching
        /// properties.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal IntercomState previousStateValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool farendChValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool farendEstValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool farendMicValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool gwDropValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool hasFarEndValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool outgoingValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool selfMicValue;

        public IntercomState PreviousState { [DebuggerNonUserCode] get { return previousStateValue; } }

        public bool FarendCh { [DebuggerNonUserCode] get { return farendChValue; } }

        public bool FarendEst { [DebuggerNonUserCode] get { return farendEstValue; } }

        public bool FarendMic { [DebuggerNonUserCode] get { return farendMicValue; } }

        public bool GwDrop { [DebuggerNonUserCode] get { return gwDropValue; } }

        public bool HasFarEnd { [DebuggerNonUserCode] get { return hasFarEndValue; } }

        public bool Outgoing { [DebuggerNonUserCode] get { return outgoingValue; } }

        public bool SelfMic { [DebuggerNonUserCode] get { return selfMicValue; } }

        /// <summary>
        /// DynamicDependency tells the trimmer to keep every field and property of this type along
        /// with the constructor. Reflection-based printing, such as the %+A format in ToString,
        /// still finds them after trimming.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SipIntercomStatePreconditions))]
        public SipIntercomStatePreconditions(IntercomState previousState, bool farendCh, bool farendEst, bool farendMic, bool gwDrop, bool hasFarEnd, bool outgoing, bool selfMic)
        {
            // No argument is checked, so any previous state and any combination of flags can be
            // stored.
            this.previousStateValue = previousState;
            this.farendChValue = farendCh;
            this.farendEstValue = farendEst;
            this.farendMicValue = farendMic;
            this.gwDropValue = gwDrop;
            this.hasFarEndValue = hasFarEnd;
            this.outgoingValue = outgoing;
            this.selfMicValue = selfMic;
        }

        public override string ToString()
        {
            // Renders through F#'s %+A structured formatter, so the output follows that printer's
            // layout rather than a hand-written format.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SipIntercomStatePreconditions, string>>(new PrintfFormat<FSharpFunc<SipIntercomStatePreconditions, string>, Unit, string, string, SipIntercomStatePreconditions>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders lexicographically: the first field pair that differs decides, and only a full tie
        /// on the first three fields reaches SipIntercomComparers. A null argument gives 1, sorting
        /// it before this instance.
        /// </summary>
        public int CompareTo(SipIntercomStatePreconditions obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // Operators.Compare applies F# generic comparison. IntercomState follows its
                    // own comparison rules, and booleans order false before true.
                    var c = Operators.Compare(previousStateValue, obj.previousStateValue);
                    if (c < (0)) return c;
                    else
                      if (((c) > (0))) return c;
                    c = Operators.Compare(farendChValue, obj.farendChValue);
                    if (c < (0)) return c;
                    else
                      if (((c) > (0))) return c;
                    c = Operators.Compare(farendEstValue, obj.farendEstValue);
                    if (c < (0)) return c;
                    else
                      if (((c) > (0))) return c;
                    return SipIntercomComparers.CompareSipPreconditionsGeneric(this, obj, null);
                }
                else
                {
                    return 1;
                }

            }
            else
              if ((obj) != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// A null argument casts to null and yields 1. An object of any other type makes the cast
        /// throw InvalidCastException.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((SipIntercomStatePreconditions)obj);
        }

        /// <summary>
        /// Uses the same field order as the typed overload, but the previous state is compared
        /// through the supplied comparer. Any remaining tie goes to CompareSipPreconditions rather
        /// than CompareSipPreconditionsGeneric.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            SipIntercomStatePreconditions objTyped = ((SipIntercomStatePreconditions)obj);
            if (this != null)
            {
                if (((SipIntercomStatePreconditions)obj) != null)
                {
                    var c = previousStateValue.CompareTo(objTyped.previousStateValue, comp);
                    if (c < (0)) return c;
                    else
                      if (((c) > (0))) return c;
                    // Each boolean becomes 1 or 0 and the two are subtracted. True against false
                    // gives 1, false against true gives -1, and equal values give 0 and fall
                    // through to the next field.
                    c = (farendChValue ? 1 : 0) - (objTyped.farendChValue ? 1 : 0);
                    if (c < (0)) return c;
                    else
                      if (((c) > (0))) return c;
                    c = (farendEstValue ? 1 : 0) - (objTyped.farendEstValue ? 1 : 0);
                    if (c < (0)) return c;
                    else
                      if (((c) > (0))) return c;
                    return SipIntercomComparers.CompareSipPreconditions(this, objTyped, null);
                }
                else
                {
                    return 1;
                }

            }
            else
              if (((SipIntercomStatePreconditions)obj) != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
        /// <summary>
        /// The hash comes entirely from SipIntercomComparers.SipPreconditionsHash with the given
        /// comparer. Keep it in step with Equals: instances that compare equal must hash alike for
        /// dictionary and set lookups.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                return SipIntercomComparers.SipPreconditionsHash(comp, this, null);

            }
            else
            {
                return (0);
            }
        }

        public sealed override int GetHashCode()
        {
            // Passes the F# generic equality comparer, so the parameterless hash matches
            // structural hashing.
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(SipIntercomStatePreconditions obj, IEqualityComparer comp)
        {
            if ((this) != null)
            {
                // The argument may be null here; handling a null obj is left to
                // SipPreconditionsEquals.
                return SipIntercomComparers.SipPreconditionsEquals(this, obj, comp, null);
            }
            else
            {
                return (object.ReferenceEquals(obj, null));
            }
        }
        public bool Equals(object obj, IEqualityComparer comp)
        {
            var that = this;
            // Anything that is not a SipIntercomStatePreconditions, including null, is unequal
            // without consulting the comparer.
            var that2 = obj as SipIntercomStatePreconditions;
            if (that2 != null)
            {
                return that.Equals(that2, comp);
            }
            else
              return false;
        }
        public bool Equals(SipIntercomStatePreconditions obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // Compares all eight fields, the previous state with its own Equals and the
                    // flags with ==, stopping at the first difference.
                    return previousStateValue.Equals(obj.previousStateValue)
                        && farendChValue == obj.farendChValue
                        && farendEstValue == obj.farendEstValue
                        && farendMicValue == obj.farendMicValue
                        && gwDropValue == obj.gwDropValue
                        && hasFarEndValue == obj.hasFarEndValue
                        && outgoingValue == obj.outgoingValue
                        && selfMicValue == obj.selfMicValue;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return (object.ReferenceEquals(obj, null));
            }
        }

        public sealed override bool Equals(object obj)
        {
            // Routes through the typed Equals, so null and other types give false.
            var that = (obj as SipIntercomStatePreconditions);
            if (that != null)
            {
                return Equals(that);
            }
            else
              return false;
        }
    }
}
