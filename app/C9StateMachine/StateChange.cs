/*
 * Carries the result of a state decision: a target IntercomState, a ClickHandlerMode, an auto-drop
 * flag and an integer row id. These are fixed at construction and read back through properties.
 * Equality, hashing and ordering all use the four fields, so two results with the same state and
 * mode but different row ids are distinct and sort by row id last. The typed overloads use F#
 * generic comparison and equality, while the IComparer and IEqualityComparer overloads pass the
 * supplied comparer down to the state and mode.
 */
using System;
using System.Collections;
using System.Diagnostics;
using Microsoft.FSharp.Core;
using System.Diagnostics.CodeAnalysis;

namespace C9StateMachine
{
    [Serializable]
    public sealed class StateChange : IEquatable<StateChange>, IStructuralEquatable, IComparable<StateChange>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Hidden from the debugger; the State, ClickHandlerMode, AutoDrop and RowId properties
        /// expose these fields instead.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal IntercomState stateValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ClickHandlerMode clickHandlerModeValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool autoDropValue;

        /// <summary>
        /// Any int is accepted. Here the value only takes part in equality, hashing and ordering.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int rowIdValue;

        public IntercomState State { [DebuggerNonUserCode] get { return stateValue; } }

        public ClickHandlerMode ClickHandlerMode { [DebuggerNonUserCode] get { return clickHandlerModeValue; } }

        public bool AutoDrop { [DebuggerNonUserCode] get { return autoDropValue; } }

        public int RowId { [DebuggerNonUserCode] get { return rowIdValue; } }

        /// <summary>
        /// Keeps all fields and properties of the type from being trimmed, which the %+A printer in
        /// ToString needs in order to read them.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(StateChange))]
        public StateChange(IntercomState state, ClickHandlerMode clickHandlerMode, bool autoDrop, int rowId)
        {
            this.stateValue = state;
            this.clickHandlerModeValue = clickHandlerMode;
            this.autoDropValue = autoDrop;
            this.rowIdValue = rowId;
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<StateChange, string>>(new PrintfFormat<FSharpFunc<StateChange, string>, Unit, string, string, StateChange>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Lexicographic order over state, click-handler mode, auto-drop and row id, returning the
        /// first non-zero comparison. A null argument gives 1.
        /// </summary>
        public int CompareTo(StateChange obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    var c = Operators.Compare(stateValue, obj.stateValue);
                    if (c < (0)) return c;
                    else
                      if (((c) > (0))) return c;
                    c = Operators.Compare(clickHandlerModeValue, obj.clickHandlerModeValue);
                    if (c < (0)) return c;
                    else
                      if (((c) > (0))) return c;
                    c = Operators.Compare(autoDropValue, obj.autoDropValue);
                    if (c < (0)) return c;
                    else
                      if (((c) > (0))) return c;
                    return Operators.Compare(rowIdValue, obj.rowIdValue);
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
        /// A null argument yields 1, and a non-StateChange argument throws InvalidCastException at
        /// the cast.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((StateChange)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            StateChange objTyped = ((StateChange)obj);
            if (this != null)
            {
                if (((StateChange)obj) != null)
                {
                    // State and mode are compared through the supplied comparer, so a caller's
                    // comparison rules reach these nested values.
                    var c = stateValue.CompareTo(objTyped.stateValue, comp);
                    if (c < (0)) return c;
                    else
                      if (((c) > (0))) return c;
                    c = clickHandlerModeValue.CompareTo(objTyped.clickHandlerModeValue, comp);
                    if (c < (0)) return c;
                    else
                      if (((c) > (0))) return c;
                    // True minus false gives 1, and the reverse gives -1.
                    c = (autoDropValue ? 1 : 0) - (objTyped.autoDropValue ? 1 : 0);
                    if (c < (0)) return c;
                    else
                      if (((c) > (0))) return c;
                    // Builds -1, 0 or 1 from two tests instead of subtracting, so extreme row ids
                    // cannot overflow. Example: int.MaxValue against -1 gives 1, where subtraction
                    // would wrap to a negative number.
                    return (rowIdValue > objTyped.rowIdValue ? 1 : 0) - (rowIdValue < objTyped.rowIdValue ? 1 : 0);
                }
                else
                {
                    return 1;
                }

            }
            else
              if (((StateChange)obj) != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
        /// <summary>
        /// Mixes the fields from last to first into a running value. Each step adds the field's
        /// hash, the running value shifted left 6 and arithmetically right 2, and a fixed constant,
        /// wrapping on overflow in the default unchecked context. First step with rowId 2: 0
        /// shifted stays 0, so tmp becomes -1640531527 + 2 = -1640531525.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int tmp = 0;
                {
                    tmp = (-1640531527 + ((rowIdValue) + (((tmp) << (6)) + ((tmp) >> (2)))));
                }
                {
                    tmp = (-1640531527 + ((autoDropValue ? (1) : (0)) + (((tmp) << (6)) + ((tmp) >> (2)))));
                }
                {
                    // Mode and state hash through the supplied comparer, matching
                    // Equals(StateChange, IEqualityComparer), so values equal under that comparer
                    // hash alike.
                    tmp = (-1640531527 + ((clickHandlerModeValue.GetHashCode(comp)) + (((tmp) << (6)) + ((tmp) >> (2)))));
                }
                {
                    tmp = (-1640531527 + ((stateValue.GetHashCode(comp)) + (((tmp) << (6)) + ((tmp) >> (2)))));
                }
                return tmp;
            }
            else
            {
                return (0);
            }
        }

        public sealed override int GetHashCode()
        {
            // The parameterless hash uses the F# generic comparer, keeping it consistent with the
            // typed Equals.
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(StateChange obj, IEqualityComparer comp)
        {
            if ((this) != null)
            {
                if ((obj) != null)
                {
                    // All four fields must match: state and mode through the comparer, the flag
                    // and row id with plain ==.
                    return ((((stateValue).Equals((obj).stateValue, comp)) && ((clickHandlerModeValue).Equals((obj).clickHandlerModeValue, comp))) && (((autoDropValue) == ((obj).autoDropValue)) && ((rowIdValue) == ((obj).rowIdValue))));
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
        public bool Equals(object obj, IEqualityComparer comp)
        {
            var that = this;
            // Null or any other type is unequal without consulting the comparer.
            var that2 = obj as StateChange;
            if (that2 != null)
            {
                return that.Equals(that2, comp);
            }
            else
              return false;
        }
        public bool Equals(StateChange obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    return (((stateValue.Equals(obj.stateValue)) && (clickHandlerModeValue.Equals(obj.clickHandlerModeValue))) && ((autoDropValue == obj.autoDropValue) && (rowIdValue == obj.rowIdValue)));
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
            // Null and non-StateChange arguments give false; otherwise the typed Equals decides.
            var that = (obj as StateChange);
            if (that != null)
            {
                return Equals(that);
            }
            else
              return false;
        }
    }
}
