/*
 * Models a five-case connection state (Offline, Active, UBusy, IBusy, AllBusy) and computes the
 * next state from the current one plus four boolean flags. ShoutDownState carries an integer tag,
 * and that tag alone drives its equality, hashing, ordering and IConnectionState flags.
 * ShoutDownStateMachine reads the tag of Item1 in a 5-tuple and runs a chain of flag checks to
 * return one of the shared state instances. CtiShoutDownStatePreconditions pairs a from-state and
 * a to-state, and compares, equates and hashes them field by field through the state's own
 * methods.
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
  /// Each case is held in one static field, and each IsX property compares Tag against a fixed
  /// number from 0 to 4. Tag order is also the sort order used by CompareTo, so Offline &lt; Active
  /// &lt; UBusy &lt; IBusy &lt; AllBusy.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  [CompilationMapping(SourceConstructFlags.SumType)]
  public sealed class ShoutDownState    : IEquatable<C9StateMachine.ShoutDownState>, IStructuralEquatable, IComparable<C9StateMachine.ShoutDownState>, System.IComparable, IStructuralComparable, IConnectionState
  {
    /// <summary>
    /// Case number from 0 to 4; every comparison, hash and IConnectionState answer reads only this
    /// value.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int _tag;

    /// <summary>
    /// Shared instance returned by Offline. Each of tags 0 to 4 gets one such field, so callers
    /// obtain states through the static properties rather than the constructor.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly C9StateMachine.ShoutDownState _unique_Offline = new C9StateMachine.ShoutDownState(0);

    /// <summary>
    /// Internal, so code outside the assembly can only reach the five shared instances; a tag
    /// outside 0–4 would match no IsX property and would take the common tail of the state machine.
    /// </summary>
    [DebuggerNonUserCode]
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(C9StateMachine.ShoutDownState))]
    internal ShoutDownState(int _tag)
    {
      this._tag = _tag;
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static C9StateMachine.ShoutDownState Offline
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
      [DebuggerNonUserCode]
      get
      {
        return C9StateMachine.ShoutDownState._unique_Offline;
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsOffline
    {
      [DebuggerNonUserCode]
      get
      {
        return this.Tag == 0;
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly C9StateMachine.ShoutDownState _unique_Active = new C9StateMachine.ShoutDownState(1);

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static C9StateMachine.ShoutDownState Active
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
      [DebuggerNonUserCode]
      get
      {
        return C9StateMachine.ShoutDownState._unique_Active;
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsActive
    {
      [DebuggerNonUserCode]
      get
      {
        return this.Tag == 1;
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly C9StateMachine.ShoutDownState _unique_UBusy = new C9StateMachine.ShoutDownState(2);

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static C9StateMachine.ShoutDownState UBusy
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
      [DebuggerNonUserCode]
      get
      {
        return C9StateMachine.ShoutDownState._unique_UBusy;
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsUBusy
    {
      [DebuggerNonUserCode]
      get
      {
        return this.Tag == 2;
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly C9StateMachine.ShoutDownState _unique_IBusy = new C9StateMachine.ShoutDownState(3);

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static C9StateMachine.ShoutDownState IBusy
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
      [DebuggerNonUserCode]
      get
      {
        return C9StateMachine.ShoutDownState._unique_IBusy;
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsIBusy
    {
      [DebuggerNonUserCode]
      get
      {
        return this.Tag == 3;
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly C9StateMachine.ShoutDownState _unique_AllBusy = new C9StateMachine.ShoutDownState(4);

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static C9StateMachine.ShoutDownState AllBusy
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
      [DebuggerNonUserCode]
      get
      {
        return C9StateMachine.ShoutDownState._unique_AllBusy;
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsAllBusy
    {
      [DebuggerNonUserCode]
      get
      {
        return this.Tag == 4;
      }
    }

    /// <summary>
    /// Public view of _tag; both state-machine methods switch on it, so renumbering the cases
    /// changes every transition.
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
    /// Used by the DebuggerDisplay attribute on the class; it formats the case through FSharp.Core
    /// printf-style %A formatting.
    /// </summary>
    [SpecialName]
    [DebuggerNonUserCode]
    internal object __DebugDisplay()
    {
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ShoutDownState, string>>(new PrintfFormat<FSharpFunc<ShoutDownState, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
    }

    public override string ToString()
    {      
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<C9StateMachine.ShoutDownState, string>>(new PrintfFormat<FSharpFunc<C9StateMachine.ShoutDownState, string>, Unit, string, string, C9StateMachine.ShoutDownState>("%+A")).Invoke(this);
    }

    /// <summary>
    /// A null obj returns 1. Otherwise the result is the tag difference: Active (1) against AllBusy
    /// (4) gives -(-1 + 4) = -3, and equal tags give 0.
    /// </summary>
    public int CompareTo(C9StateMachine.ShoutDownState obj)
    {
      if (!(this != null))
      {
        if (obj != null)
        {
          return -1;
        }

        return 0;
      }

      if (obj != null)
      {
        int num = this._tag;
        int num2 = obj._tag;
        if (num == num2)
        {
          return 0;
        }

        return -(-num + num2);
      }

      return 1;
    }

    /// <summary>
    /// Casts directly, so an argument of another type throws InvalidCastException, while null
    /// passes through the cast and yields 1.
    /// </summary>
    public int CompareTo(object obj)
    {
      return this.CompareTo((C9StateMachine.ShoutDownState)obj);
    }

    /// <summary>
    /// Same tag-difference ordering as CompareTo(ShoutDownState); comp is never consulted because a
    /// tag is a plain int.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      C9StateMachine.ShoutDownState shoutDownState = (C9StateMachine.ShoutDownState)obj;
      if (!(this != null))
      {
        if ((C9StateMachine.ShoutDownState)obj != null)
        {
          return -1;
        }

        return 0;
      }

      if ((C9StateMachine.ShoutDownState)obj != null)
      {
        int num = this._tag;
        int num2 = shoutDownState._tag;
        if (num == num2)
        {
          return 0;
        }

        return -(-num + num2);
      }

      return 1;
    }

    /// <summary>
    /// The hash is the tag itself, so the five cases hash to 0 through 4, and comp is unused.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this != null)
      {
        return this._tag;
      }

      return 0;
    }

    /// <summary>
    /// Routes through the FSharp.Core generic equality comparer so both hash overloads give the
    /// same value.
    /// </summary>
    public sealed override int GetHashCode()
    {
      return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Two states are equal when their tags match, whichever instances hold them.
    /// </summary>
    public bool Equals(C9StateMachine.ShoutDownState obj, IEqualityComparer comp)
    {
      if (!(this != null))
      {
        return obj == null;
      }

      if (obj != null)
      {
        int num = this._tag;
        int num2 = obj._tag;
        return num == num2;
      }

      return false;
    }

    /// <summary>
    /// Returns false for null or any other type instead of throwing, unlike CompareTo(object).
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
      C9StateMachine.ShoutDownState shoutDownState = this;
      C9StateMachine.ShoutDownState shoutDownState2 = obj as C9StateMachine.ShoutDownState;
      return shoutDownState2 != null && shoutDownState.Equals(shoutDownState2, comp);
    }
    /// <summary>
    /// IConnectionState view: each of these flags is true for exactly one tag, and Active (tag 1)
    /// answers IsConnectionStateIdle.
    /// </summary>
    bool IConnectionState.IsConnectionStateOffline
    {
        get
        {
            if (Tag == 0) { return true; }
            else { return false; }
        }
    }

    bool IConnectionState.IsConnectionStateIdle
    {
        get
        {
            if (Tag == 1) { return true; }
            else { return false; }
        }
    }

    /// <summary>
    /// IBusy is tag 3 and UBusy is tag 2, so these two checks do not follow tag order.
    /// </summary>
    bool IConnectionState.IsConnectionStateIBusy
    {
        get
        {
            if (Tag == 3) { return true; }
            else { return false; }
        }
    }

    bool IConnectionState.IsConnectionStateUBusy
    {
        get
        {
            if (Tag == 2) { return true; }
            else { return false; }
        }
    }

    bool IConnectionState.IsConnectionStateAllBusy
    {
        get
        {
            if (Tag == 4) { return true; }
            else { return false; }
        }
    }
    /// <summary>
    /// The ringing and hold flags have no matching case in this type, so they are false for every
    /// state.
    /// </summary>
    bool IConnectionState.IsConnectionStateRung { get => false; }
    bool IConnectionState.IsConnectionStateRing { get => false; }
    bool IConnectionState.IsConnectionStateIHold { get => false; }
    bool IConnectionState.IsConnectionStateUHold { get => false; }

    public bool Equals(C9StateMachine.ShoutDownState obj)
    {
      if (!(this != null))
      {
        return obj == null;
      }

      if (obj != null)
      {
        int num = this._tag;
        int num2 = obj._tag;
        return num == num2;
      }

      return false;
    }

    /// <summary>
    /// Returns false for null or another type; otherwise it compares tags through
    /// Equals(ShoutDownState).
    /// </summary>
    public sealed override bool Equals(object obj)
    {
      C9StateMachine.ShoutDownState shoutDownState = obj as C9StateMachine.ShoutDownState;
      return shoutDownState != null && this.Equals(shoutDownState);
    }
  }


  /// <summary>
  /// Holds no state. Both methods take (current state, Item2..Item5 flags) and return one of the
  /// shared ShoutDownState instances. IBusy, AllBusy, and Active when Item5 is false are all
  /// settled by the common checks after the switch.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.ObjectType)]
  public class ShoutDownStateMachine
  {
    /// <summary>
    /// Differs from GetState only when the current state is Offline, where UBusy needs both Item4
    /// and Item5. Offline with Item2 = true, Item3 = false, Item4 = true and Item5 = false yields
    /// Active here but UBusy in GetState. A null input or Item1 throws NullReferenceException on
    /// the Tag read.
    /// </summary>
    public C9StateMachine.ShoutDownState GetLegacyState(Tuple<ShoutDownState,bool,bool,bool,bool> input)
    {
      switch (input.Item1.Tag)
      {
        case 0:  // Offline
          // Item2 false forces Offline before any other flag is looked at.
          if (!input.Item2)
          {
            return ShoutDownState.Offline;
          }

          // Item3 takes precedence over Item4 and Item5: with Item4 also true the result is
          // AllBusy, otherwise IBusy.
          if (input.Item3)
          {
            return input.Item4 ? ShoutDownState.AllBusy : ShoutDownState.IBusy;
          }

          if (input.Item4 && input.Item5)
          {
            return ShoutDownState.UBusy;
          }

          return ShoutDownState.Active;

        // From Active, Item5 alone returns UBusy before Item2 is checked, so Active with Item2
        // false and Item5 true gives UBusy, not Offline.
        case 1:  // Active
          if (input.Item5)
          {
            return ShoutDownState.UBusy;
          }

          // Active with Item5 false leaves the switch and uses the shared checks below.
          break;

        case 2:  // UBusy
          if (!input.Item2)
          {
            return ShoutDownState.Offline;
          }

          if (input.Item3)
          {
            return input.Item4 ? ShoutDownState.AllBusy : ShoutDownState.IBusy;
          }

          // From UBusy, either Item4 or Item5 keeps UBusy; only when both are false does the state
          // drop to Active.
          if (input.Item4 || input.Item5)
          {
            return ShoutDownState.UBusy;
          }

          return ShoutDownState.Active;
      }

      // Reached for Active with Item5 false, for IBusy (3), AllBusy (4) and any other tag. Item5
      // is ignored here, and Item4 alone decides between UBusy and Active.
      if (!input.Item2)
      {
        return ShoutDownState.Offline;
      }

      if (input.Item3)
      {
        return input.Item4 ? ShoutDownState.AllBusy : ShoutDownState.IBusy;
      }

      if (!input.Item4)
      {
        return ShoutDownState.Active;
      }

      return ShoutDownState.UBusy;
    }


    /// <summary>
    /// Same transition table as GetLegacyState except from Offline, where Item4 alone moves to
    /// UBusy and Item5 is ignored. For example, Offline with flags (true, false, true, false) gives
    /// UBusy.
    /// </summary>
    public C9StateMachine.ShoutDownState GetState(Tuple<ShoutDownState,bool,bool,bool,bool> input)
    {
      switch (input.Item1.Tag)
      {
        case 0:  // Offline
          if (!input.Item2)
          {
            return ShoutDownState.Offline;
          }

          if (input.Item3)
          {
            return input.Item4 ? ShoutDownState.AllBusy : ShoutDownState.IBusy;
          }

          // Offline with Item2 true and Item3 false: Item4 false gives Active, and Item4 true
          // gives UBusy.
          if (!input.Item4)
          {
            return ShoutDownState.Active;
          }

          return ShoutDownState.UBusy;

        // As in GetLegacyState, Item5 returns UBusy even when Item2 is false.
        case 1:  // Active
          if (input.Item5)
          {
            return ShoutDownState.UBusy;
          }

          break;

        // UBusy stays UBusy while Item4 or Item5 holds, but only after the Offline and Item3
        // checks have passed.
        case 2:  // UBusy
          if (!input.Item2)
          {
            return ShoutDownState.Offline;
          }

          if (input.Item3)
          {
            return input.Item4 ? ShoutDownState.AllBusy : ShoutDownState.IBusy;
          }

          if (input.Item4 || input.Item5)
          {
            return ShoutDownState.UBusy;
          }

          return ShoutDownState.Active;
      }

      // Common tail for Active without Item5, for IBusy, for AllBusy and for unknown tags.
      if (!input.Item2)
      {
        return ShoutDownState.Offline;
      }

      if (input.Item3)
      {
        return input.Item4 ? ShoutDownState.AllBusy : ShoutDownState.IBusy;
      }

      if (!input.Item4)
      {
        return ShoutDownState.Active;
      }

      return ShoutDownState.UBusy;
    }
  }

  /// <summary>
  /// Pair of states ordered lexicographically: FromState is compared first, and ToState is compared
  /// only on a tie. For example, (Active, Offline) sorts before (UBusy, Offline) because the
  /// from-tags give 1 - 2 = -1.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class CtiShoutDownStatePreconditions    : IEquatable<C9StateMachine.CtiShoutDownStatePreconditions>, IStructuralEquatable, IComparable<C9StateMachine.CtiShoutDownStatePreconditions>, System.IComparable, IStructuralComparable
  {
    /// <summary>
    /// Backing fields; no shown code writes them after the constructor.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal C9StateMachine.ShoutDownState fromStateValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal C9StateMachine.ShoutDownState toStateValue;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public C9StateMachine.ShoutDownState FromState
    {
      [DebuggerNonUserCode]
      get
      {
        return this.fromStateValue;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public C9StateMachine.ShoutDownState ToState
    {
      [DebuggerNonUserCode]
      get
      {
        return this.toStateValue;
      }
    }

    /// <summary>
    /// Stores both references as given. A null state is stored as is, and the comparison, equality
    /// and hash methods below call members on these fields, so they throw NullReferenceException
    /// for such a record.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(C9StateMachine.CtiShoutDownStatePreconditions))]
    public CtiShoutDownStatePreconditions(C9StateMachine.ShoutDownState fromState, C9StateMachine.ShoutDownState toState)
    {
      this.fromStateValue = fromState;
      this.toStateValue = toState;
    }

    public override string ToString()
    {
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<C9StateMachine.CtiShoutDownStatePreconditions, string>>(new PrintfFormat<FSharpFunc<C9StateMachine.CtiShoutDownStatePreconditions, string>, Unit, string, string, C9StateMachine.CtiShoutDownStatePreconditions>("%+A")).Invoke(this);
    }

    /// <summary>
    /// A null obj returns 1. Any nonzero FromState result is returned unchanged, so ToState only
    /// breaks ties.
    /// </summary>
    public int CompareTo(C9StateMachine.CtiShoutDownStatePreconditions obj)
    {
      if (this != null)
      {
        if (((obj == null) ? 1 : 0) == 0)
        {
          int num = this.fromStateValue.CompareTo(obj.fromStateValue, LanguagePrimitives.GenericComparer);
          if (num < 0)
          {
            return num;
          }

          if (num > 0)
          {
            return num;
          }

          return this.toStateValue.CompareTo(obj.toStateValue, LanguagePrimitives.GenericComparer);
        }

        return 1;
      }

      if (obj != null)
      {
        return -1;
      }

      return 0;
    }

    public int CompareTo(object obj)
    {
      return this.CompareTo((C9StateMachine.CtiShoutDownStatePreconditions)obj);
    }

    /// <summary>
    /// Same ordering, but comp is passed down to each state's CompareTo; an argument of another
    /// type throws InvalidCastException.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      C9StateMachine.CtiShoutDownStatePreconditions ctiShoutDownStatePreconditions = (C9StateMachine.CtiShoutDownStatePreconditions)obj;
      if (this != null)
      {
        if (((ctiShoutDownStatePreconditions == null) ? 1 : 0) == 0)
        {
          int num = this.fromStateValue.CompareTo(ctiShoutDownStatePreconditions.fromStateValue, comp);
          if (num < 0)
          {
            return num;
          }

          if (num > 0)
          {
            return num;
          }

          return this.toStateValue.CompareTo(ctiShoutDownStatePreconditions.toStateValue, comp);
        }

        return 1;
      }

      if (ctiShoutDownStatePreconditions != null)
      {
        return -1;
      }

      return 0;
    }

    /// <summary>
    /// Starts from 0 and mixes in ToState first, then FromState. Each step adds a fixed constant,
    /// the field's hash and shifts of the running value, and the arithmetic wraps on overflow in
    /// C#'s default unchecked context. Because the fields are mixed in a fixed order, swapping
    /// FromState and ToState changes the inputs to each step.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this != null)
      {
        int num = 0;
        num = -1640531527 + (this.toStateValue.GetHashCode(comp) + ((num << 6) + (num >> 2))) | 0;
        return -1640531527 + (this.fromStateValue.GetHashCode(comp) + ((num << 6) + (num >> 2))) | 0;
      }

      return 0;
    }

    public sealed override int GetHashCode()
    {
      return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Equal only when both FromState and ToState match by tag, with comp passed through to each
    /// state; a mismatch in FromState skips the ToState check.
    /// </summary>
    public bool Equals(C9StateMachine.CtiShoutDownStatePreconditions obj, IEqualityComparer comp)
    {
      if (this != null)
      {
        if (obj != null)
        {
          if (this.fromStateValue.Equals(obj.fromStateValue, comp))
          {
            return this.toStateValue.Equals(obj.toStateValue, comp);
          }

          return false;
        }

        return false;
      }

      return obj == null;
    }

    /// <summary>
    /// Returns false for null or another type; otherwise it defers to the typed overload with the
    /// same comp.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
      C9StateMachine.CtiShoutDownStatePreconditions ctiShoutDownStatePreconditions = this;
      C9StateMachine.CtiShoutDownStatePreconditions ctiShoutDownStatePreconditions2 = obj as C9StateMachine.CtiShoutDownStatePreconditions;
      return ctiShoutDownStatePreconditions2 != null && ctiShoutDownStatePreconditions.Equals(ctiShoutDownStatePreconditions2, comp);
    }

    /// <summary>
    /// Same field-by-field check as the comp overload, but it uses each state's plain Equals.
    /// </summary>
    public bool Equals(C9StateMachine.CtiShoutDownStatePreconditions obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          if (this.fromStateValue.Equals(obj.fromStateValue))
          {
            return this.toStateValue.Equals(obj.toStateValue);
          }

          return false;
        }

        return false;
      }

      return obj == null;
    }

    public sealed override bool Equals(object obj)
    {
      C9StateMachine.CtiShoutDownStatePreconditions ctiShoutDownStatePreconditions = obj as C9StateMachine.CtiShoutDownStatePreconditions;
      return ctiShoutDownStatePreconditions != null && this.Equals(ctiShoutDownStatePreconditions);
    }
  }
}
