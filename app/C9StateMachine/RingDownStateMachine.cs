/*
 * Defines two record types for a ring-down state machine. RingDownStatePreconditions holds the
 * previous RingDownState plus eight boolean flags about the conference mic, far end, gateway, peer
 * and self. RingDownStateChange holds a target state, an array of RingDownTransitionAction values
 * and a row id. Both are filled only through their constructors and expose getters only, and each
 * supplies structural equality, hashing and ordering over its fields so instances can be used as
 * keys or sorted. Precondition ordering compares the first four fields itself and hands the
 * remaining flags to RingDownStateComparer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;
using PreconditionComparison;

namespace C9StateMachine
{
  /// <summary>
  /// Groups the inputs a transition depends on, so two sets of preconditions are equal only when
  /// the previous state and all eight flags match.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class RingDownStatePreconditions : IEquatable<RingDownStatePreconditions>, IStructuralEquatable, IComparable<RingDownStatePreconditions>, IComparable, IStructuralComparable
  {
    /// <summary>
    /// Backing fields are internal and read through the matching properties; the CompilationMapping
    /// indexes 0 to 8 fix the field order used by the record.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal RingDownState previousState;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool c9ConfMicOn;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool farendActive;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool gatewayOnlyFarActive;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool hasFarEnd;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool peerActive;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool peerHold;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool selfActive;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool selfHold;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public RingDownState PreviousState
    {
      [DebuggerNonUserCode]
      get
      {
        return previousState;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public bool C9ConfMicOn
    {
      [DebuggerNonUserCode]
      get
      {
        return c9ConfMicOn;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public bool FarendActive
    {
      [DebuggerNonUserCode]
      get
      {
        return farendActive;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public bool GatewayOnlyFarActive
    {
      [DebuggerNonUserCode]
      get
      {
        return gatewayOnlyFarActive;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public bool HasFarEnd
    {
      [DebuggerNonUserCode]
      get
      {
        return hasFarEnd;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public bool PeerActive
    {
      [DebuggerNonUserCode]
      get
      {
        return peerActive;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public bool PeerHold
    {
      [DebuggerNonUserCode]
      get
      {
        return peerHold;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 7)]
    public bool SelfActive
    {
      [DebuggerNonUserCode]
      get
      {
        return selfActive;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 8)]
    public bool SelfHold
    {
      [DebuggerNonUserCode]
      get
      {
        return selfHold;
      }
    }

    /// <summary>
    /// Stores the nine values exactly as given, with no validation, so any combination of flags is
    /// accepted.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(RingDownStatePreconditions))]
    public RingDownStatePreconditions(RingDownState previousState, bool c9ConfMicOn, bool farendActive, bool gatewayOnlyFarActive, bool hasFarEnd, bool peerActive, bool peerHold, bool selfActive, bool selfHold)
    {
      this.previousState = previousState;
      this.c9ConfMicOn = c9ConfMicOn;
      this.farendActive = farendActive;
      this.gatewayOnlyFarActive = gatewayOnlyFarActive;
      this.hasFarEnd = hasFarEnd;
      this.peerActive = peerActive;
      this.peerHold = peerHold;
      this.selfActive = selfActive;
      this.selfHold = selfHold;
    }

    /// <summary>
    /// Formats the whole record with the F# structured printer using the %+A format, listing each
    /// field.
    /// </summary>
    public override string ToString()
    {
      return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<RingDownStatePreconditions, string>, Unit, string, string, RingDownStatePreconditions>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders lexicographically: previous state first, then the mic, far-end and gateway flags,
    /// each returning at the first difference, with the rest decided by RingDownStateComparer.
    /// </summary>
    public int CompareTo(RingDownStatePreconditions obj)
    {
      if (this == null)
      {
        if (obj == null)
        {
          return 0;
        }
        return -1;
      }
      if (obj == null)
      {
        return 1;
      }
      // Uses the generic comparer for the state so the result matches F# structural ordering.
      int num = previousState.CompareTo(obj.previousState, LanguagePrimitives.GenericComparer);
      if (num < 0)
        return num;
      if (num > 0)
        return num;
      // Turns each flag into 0 or 1 and subtracts, so false sorts before true: this false and
      // other true gives 0 - 1 = -1.
      num = (c9ConfMicOn ? 1 : 0) - (obj.c9ConfMicOn ? 1 : 0);
      if (num < 0)
        return num;
      if (num > 0)
        return num;
      num = (farendActive ? 1 : 0) - (obj.farendActive ? 1 : 0);
      if (num < 0)
        return num;
      if (num > 0)
        return num;
      num = (gatewayOnlyFarActive ? 1 : 0) - (obj.gatewayOnlyFarActive ? 1 : 0);
      if (num < 0)
        return num;
      if (num > 0)
        return num;
      // The remaining flags are compared by RingDownStateComparer, which receives both records and
      // a null third argument.
      return RingDownStateComparer.CompareRingDownFlags(this, obj, null);
    }

    /// <summary>
    /// Casts directly, so an object of another type throws InvalidCastException, while null goes
    /// through and sorts below this instance.
    /// </summary>
    public int CompareTo(object obj)
    {
      return CompareTo((RingDownStatePreconditions)obj);
    }

    /// <summary>
    /// Same ordering as the typed overload, except the previous state is compared with the caller's
    /// comparer and the tail goes to CompareRingDownFlagsAlt.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      RingDownStatePreconditions ringDownStatePreconditions = null;
      ringDownStatePreconditions = (RingDownStatePreconditions)obj;
      if (this == null)
      {
        if (ringDownStatePreconditions == null)
        {
          return 0;
        }
        return -1;
      }
      if (ringDownStatePreconditions == null)
      {
        return 1;
      }
      int num = previousState.CompareTo(ringDownStatePreconditions.previousState, comp);
      if (num < 0)
        return num;
      if (num > 0)
        return num;
      num = (c9ConfMicOn ? 1 : 0) - (ringDownStatePreconditions.c9ConfMicOn ? 1 : 0);
      if (num < 0)
        return num;
      if (num > 0)
        return num;
      num = (farendActive ? 1 : 0) - (ringDownStatePreconditions.farendActive ? 1 : 0);
      if (num < 0)
        return num;
      if (num > 0)
        return num;
      num = (gatewayOnlyFarActive ? 1 : 0) - (ringDownStatePreconditions.gatewayOnlyFarActive ? 1 : 0);
      if (num < 0)
        return num;
      if (num > 0)
        return num;
      // Passes null rather than comp as the third argument to the flag comparison.
      return RingDownStateComparer.CompareRingDownFlagsAlt(this, ringDownStatePreconditions, null);
    }

    /// <summary>
    /// Folds all nine fields into one value, starting from 0 and taking selfHold first; each step
    /// adds the constant and the field to (num &lt;&lt; 6) + (num &gt;&gt; 2). With selfHold true
    /// the first step gives -1640531527 + 1 + 0 = -1640531526. Overflow wraps, since the arithmetic
    /// is unchecked.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this == null)
      {
        return 0;
      }
      int num = 0;
      num = -1640531527 + (selfHold ? 1 : 0) + ((num << 6) + (num >> 2));
      num = -1640531527 + (selfActive ? 1 : 0) + ((num << 6) + (num >> 2));
      num = -1640531527 + (peerHold ? 1 : 0) + ((num << 6) + (num >> 2));
      num = -1640531527 + (peerActive ? 1 : 0) + ((num << 6) + (num >> 2));
      num = -1640531527 + (hasFarEnd ? 1 : 0) + ((num << 6) + (num >> 2));
      num = -1640531527 + (gatewayOnlyFarActive ? 1 : 0) + ((num << 6) + (num >> 2));
      num = -1640531527 + (farendActive ? 1 : 0) + ((num << 6) + (num >> 2));
      num = -1640531527 + (c9ConfMicOn ? 1 : 0) + ((num << 6) + (num >> 2));
      // The previous state is mixed in last and hashed with the supplied comparer, so this agrees
      // with Equals(obj, comp) for the same comparer.
      return -1640531527 + previousState.GetHashCode(comp) + ((num << 6) + (num >> 2));
    }

    /// <summary>
    /// Uses the F# generic equality comparer so the hash stays in line with the one-argument
    /// Equals.
    /// </summary>
    public sealed override int GetHashCode()
    {
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// True only when all nine fields match; the &amp;&amp; chain stops at the first mismatch, and
    /// selfHold is checked last.
    /// </summary>
    public bool Equals(RingDownStatePreconditions obj, IEqualityComparer comp)
    {
      if (this == null)
      {
        return obj == null;
      }
      if (obj == null)
      {
        return false;
      }
      if (previousState.Equals(obj.previousState, comp) && c9ConfMicOn == obj.c9ConfMicOn && farendActive == obj.farendActive && gatewayOnlyFarActive == obj.gatewayOnlyFarActive && hasFarEnd == obj.hasFarEnd && peerActive == obj.peerActive && peerHold == obj.peerHold && selfActive == obj.selfActive)
        return selfHold == obj.selfHold;
      return false;
    }

    /// <summary>
    /// The pattern match fails for null as well as for other types, so both return false before the
    /// typed overload runs.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
      if (!(obj is RingDownStatePreconditions other))
      {
        return false;
      }
      return Equals(other, comp);
    }

    /// <summary>
    /// Same field-by-field test as the comparer overload, but the previous state uses its own
    /// Equals.
    /// </summary>
    public bool Equals(RingDownStatePreconditions obj)
    {
      if (this == null)
      {
        return obj == null;
      }
      if (obj == null)
      {
        return false;
      }
      if (previousState.Equals(obj.previousState) && c9ConfMicOn == obj.c9ConfMicOn && farendActive == obj.farendActive && gatewayOnlyFarActive == obj.gatewayOnlyFarActive && hasFarEnd == obj.hasFarEnd && peerActive == obj.peerActive && peerHold == obj.peerHold && selfActive == obj.selfActive)
        return selfHold == obj.selfHold;
      return false;
    }

    public sealed override bool Equals(object obj)
    {
      if (!(obj is RingDownStatePreconditions other))
      {
        return false;
      }
      return Equals(other);
    }
  }

  /// <summary>
  /// Describes the result of a transition: the state to enter, the actions to run and the row id it
  /// is tagged with.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class RingDownStateChange : IEquatable<RingDownStateChange>, IStructuralEquatable, IComparable<RingDownStateChange>, IComparable, IStructuralComparable
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal RingDownState state;

    /// <summary>
    /// Holds the array reference passed in, so the array's contents count toward equality, ordering
    /// and hashing.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal RingDownTransitionAction[] actions;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int rowId;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public RingDownState State
    {
      [DebuggerNonUserCode]
      get
      {
        return state;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public RingDownTransitionAction[] Actions
    {
      [DebuggerNonUserCode]
      get
      {
        return actions;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public int RowId
    {
      [DebuggerNonUserCode]
      get
      {
        return rowId;
      }
    }

    /// <summary>
    /// Keeps the caller's array reference rather than a copy, so later edits to that array change
    /// how this instance compares and hashes.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(RingDownStateChange))]
    public RingDownStateChange(RingDownState state, RingDownTransitionAction[] actions, int rowId)
    {
      this.state = state;
      this.actions = actions;
      this.rowId = rowId;
    }

    public override string ToString()
    {
      return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<RingDownStateChange, string>, Unit, string, string, RingDownStateChange>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders by state, then by the actions arrays, then by row id, returning at the first non-zero
    /// result.
    /// </summary>
    public int CompareTo(RingDownStateChange obj)
    {
      if (this == null)
      {
        if (obj == null)
        {
          return 0;
        }
        return -1;
      }
      if (obj == null)
      {
        return 1;
      }
      int num2;
      int num = num2 = state.CompareTo(obj.state, LanguagePrimitives.GenericComparer);
      if (num2 < 0)
        return num;
      if (num > 0)
        return num;
      // Compares the arrays with F# generic comparison, which works element by element instead of
      // by reference.
      num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<RingDownTransitionAction[]>(LanguagePrimitives.GenericComparer, actions, obj.actions);
      if (num < 0)
        return num;
      if (num > 0)
        return num;
      // Compares the two row ids as integers, giving -1, 0 or 1.
      return Operators.Compare(rowId, obj.rowId);
    }

    public int CompareTo(object obj)
    {
      return CompareTo((RingDownStateChange)obj);
    }

    /// <summary>
    /// Same ordering as the typed overload, but the state and arrays use the caller's comparer; a
    /// non-matching object type throws InvalidCastException on the cast.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      RingDownStateChange ringDownStateChange = null;
      ringDownStateChange = (RingDownStateChange)obj;
      if (this == null)
      {
        if (ringDownStateChange == null)
        {
          return 0;
        }
        return -1;
      }
      if (ringDownStateChange == null)
      {
        return 1;
      }
      int num2;
      int num = num2 = state.CompareTo(ringDownStateChange.state, comp);
      if (num2 < 0)
        return num;
      if (num > 0)
        return num;
      num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<RingDownTransitionAction[]>(comp, actions, ringDownStateChange.actions);
      if (num < 0)
        return num;
      if (num > 0)
        return num;
      // Builds -1, 0 or 1 from two tests without subtraction: row ids 5 and 3 give 1 - 0 = 1,
      // while 3 and 5 give 0 - 1 = -1.
      return (rowId > ringDownStateChange.rowId ? 1 : 0) - (rowId < ringDownStateChange.rowId ? 1 : 0);
    }

    /// <summary>
    /// Mixes rowId first, then the array hash, then the state, using the same shift-and-add step as
    /// the precondition hash.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this == null)
      {
        return 0;
      }
      int num = 0;
      num = -1640531527 + rowId + ((num << 6) + (num >> 2));
      num = -1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<RingDownTransitionAction[]>(comp, actions) + ((num << 6) + (num >> 2));
      return -1640531527 + state.GetHashCode(comp) + ((num << 6) + (num >> 2));
    }

    public sealed override int GetHashCode()
    {
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(RingDownStateChange obj, IEqualityComparer comp)
    {
      if (this == null)
      {
        return obj == null;
      }
      if (obj == null)
      {
        return false;
      }
      // Arrays are compared element by element through the supplied comparer; the row id is
      // checked only once state and actions match.
      if (state.Equals(obj.state, comp) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<RingDownTransitionAction[]>(comp, actions, obj.actions))
        return rowId == obj.rowId;
      return false;
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
      if (!(obj is RingDownStateChange other))
      {
        return false;
      }
      return Equals(other, comp);
    }

    public bool Equals(RingDownStateChange obj)
    {
      if (this == null)
      {
        return obj == null;
      }
      if (obj == null)
      {
        return false;
      }
      // Uses F# equality for the arrays, so two distinct arrays holding equal actions still count
      // as equal.
      if (state.Equals(obj.state) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<RingDownTransitionAction[]>(actions, obj.actions))
        return rowId == obj.rowId;
      return false;
    }

    public sealed override bool Equals(object obj)
    {
      if (!(obj is RingDownStateChange other))
      {
        return false;
      }
      return Equals(other);
    }
  }
}
