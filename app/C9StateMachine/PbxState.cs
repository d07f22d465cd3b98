/*
 * Defines the fixed set of states a PBX connection can be in, as a sum type whose twelve cases are
 * each one shared instance told apart only by an integer tag. Callers reach a case through its
 * static property and test it with the matching Is property or with Tag. Equality, hashing and
 * ordering all work on the tag alone, so two values with the same tag behave as the same state.
 * The type also answers the IConnectionState questions by mapping its cases onto those more
 * general connection states, and several cases map onto none of them.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;


namespace C9StateMachine
{
  /// <summary>
  /// Sum type with cases None through TransferActive, carrying tags 0 through 11 in declaration
  /// order; holds no data besides the tag.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.SumType)]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  public sealed class PbxState :
    IEquatable<PbxState>,
    IStructuralEquatable,
    IComparable<PbxState>,
    IComparable,
    IStructuralComparable,
    IConnectionState
  {
    /// <summary>
    /// Tag 0; the only case that IConnectionState reports as offline.
    /// </summary>
    public static PbxState None { [CompilationMapping(SourceConstructFlags.UnionCase, 0), DebuggerNonUserCode] get { return _unique_None; } }

    [DebuggerBrowsable(DebuggerBrowsableState.Never), DebuggerNonUserCode]
    public bool IsNone { get { return this.Tag == 0; } }

    public static PbxState Idle { [CompilationMapping(SourceConstructFlags.UnionCase, 1), DebuggerNonUserCode] get { return _unique_Idle; } }

    [DebuggerBrowsable(DebuggerBrowsableState.Never), DebuggerNonUserCode]
    public bool IsIdle { get { return this.Tag == 1; } }

    public static PbxState Active { [CompilationMapping(SourceConstructFlags.UnionCase, 2), DebuggerNonUserCode] get { return _unique_Active; } }

    [DebuggerBrowsable(DebuggerBrowsableState.Never), DebuggerNonUserCode]
    public bool IsActive { get { return this.Tag == 2; } }

    public static PbxState TransferHold { [CompilationMapping(SourceConstructFlags.UnionCase, 3), DebuggerNonUserCode] get { return _unique_TransferHold; } }

    [DebuggerBrowsable(DebuggerBrowsableState.Never), DebuggerNonUserCode]
    public bool IsTransferHold { get { return this.Tag == 3; } }

    public static PbxState TransferPlaceHold { [CompilationMapping(SourceConstructFlags.UnionCase, 4), DebuggerNonUserCode] get { return _unique_TransferPlaceHold; } }

    [DebuggerBrowsable(DebuggerBrowsableState.Never), DebuggerNonUserCode]
    public bool IsTransferPlaceHold { get { return this.Tag == 4; } }

    public static PbxState LargeConferenceHold { [CompilationMapping(SourceConstructFlags.UnionCase, 5), DebuggerNonUserCode] get { return _unique_LargeConferenceHold; } }

    [DebuggerBrowsable(DebuggerBrowsableState.Never), DebuggerNonUserCode]
    public bool IsLargeConferenceHold { get { return this.Tag == 5; } }

    public static PbxState LargeConferenceActive { [CompilationMapping(SourceConstructFlags.UnionCase, 6), DebuggerNonUserCode] get { return _unique_LargeConferenceActive; } }

    [DebuggerBrowsable(DebuggerBrowsableState.Never), DebuggerNonUserCode]
    public bool IsLargeConferenceActive { get { return this.Tag == 6; } }

    public static PbxState LargeConferenceIHold { [CompilationMapping(SourceConstructFlags.UnionCase, 7), DebuggerNonUserCode] get { return _unique_LargeConferenceIHold; } }

    [DebuggerBrowsable(DebuggerBrowsableState.Never), DebuggerNonUserCode]
    public bool IsLargeConferenceIHold { get { return this.Tag == 7; } }

    public static PbxState Hold { [CompilationMapping(SourceConstructFlags.UnionCase, 8), DebuggerNonUserCode] get { return _unique_Hold; } }

    [DebuggerBrowsable(DebuggerBrowsableState.Never), DebuggerNonUserCode]
    public bool IsHold { get { return this.Tag == 8; } }

    public static PbxState ConferenceHold { [CompilationMapping(SourceConstructFlags.UnionCase, 9), DebuggerNonUserCode] get { return _unique_ConferenceHold; } }

    [DebuggerBrowsable(DebuggerBrowsableState.Never), DebuggerNonUserCode]
    public bool IsConferenceHold { get { return this.Tag == 9; } }

    public static PbxState ConferenceActive { [CompilationMapping(SourceConstructFlags.UnionCase, 10), DebuggerNonUserCode] get { return _unique_ConferenceActive; } }

    [DebuggerBrowsable(DebuggerBrowsableState.Never), DebuggerNonUserCode]
    public bool IsConferenceActive { get { return this.Tag == 10; } }

    public static PbxState TransferActive { [CompilationMapping(SourceConstructFlags.UnionCase, 11), DebuggerNonUserCode] get { return _unique_TransferActive; } }

    [DebuggerBrowsable(DebuggerBrowsableState.Never), DebuggerNonUserCode]
    public bool IsTransferActive { get { return this.Tag == 11; } }

    /// <summary>
    /// Numeric case identity from 0 to 11; CompareTo orders states by this number, so reordering
    /// cases changes sort order.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never), DebuggerNonUserCode]
    public int Tag { get { return this._tag; } }

    internal readonly int _tag;

    /// <summary>
    /// DynamicDependency asks trimming tools to keep this type's fields, properties and nested
    /// types whenever the constructor is kept, so reflection-based printing still finds them.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PbxState))]
    [DebuggerNonUserCode]
    internal PbxState(int _tag) { this._tag = _tag; }

    /// <summary>
    /// One instance per case, created once when the type initialises; the static case properties
    /// return these rather than new objects.
    /// </summary>
    internal static readonly PbxState _unique_None = new PbxState(0);

    internal static readonly PbxState _unique_Idle = new PbxState(1);

    internal static readonly PbxState _unique_Active = new PbxState(2);

    internal static readonly PbxState _unique_TransferHold = new PbxState(3);

    internal static readonly PbxState _unique_TransferPlaceHold = new PbxState(4);

    internal static readonly PbxState _unique_LargeConferenceHold = new PbxState(5);

    internal static readonly PbxState _unique_LargeConferenceActive = new PbxState(6);

    internal static readonly PbxState _unique_LargeConferenceIHold = new PbxState(7);

    internal static readonly PbxState _unique_Hold = new PbxState(8);

    internal static readonly PbxState _unique_ConferenceHold = new PbxState(9);

    internal static readonly PbxState _unique_ConferenceActive = new PbxState(10);

    internal static readonly PbxState _unique_TransferActive = new PbxState(11);

    /// <summary>
    /// Used by the DebuggerDisplay attribute; the format width and precision limit how much the
    /// debugger shows.
    /// </summary>
    [DebuggerNonUserCode]
    [SpecialName]
    internal object __DebugDisplay()
    {
      return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<PbxState, string>, Unit, string, string>("%+0.8A")).Invoke(this);
    }

    /// <summary>
    /// Formats this value with F# structured printing, so the text comes from the case rather than
    /// from a hand-written name table.
    /// </summary>
    public override string ToString() { return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<PbxState, string>, Unit, string, string>("%+A")).Invoke(this); }

    /// <summary>
    /// Orders by tag, and a null argument sorts before any state: Idle (1) against Hold (8) gives
    /// -1, Hold against Idle gives 1, and Hold against null gives 1.
    /// </summary>
    public int CompareTo(PbxState obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          int a = _tag;
          int b = obj._tag;
          if (a == b) return 0;
          else
            return (a < b) ? -1 : 1;
        }
        return 1;
      }
      else if (obj != null)
        return -1;
      return 0;
    }

    /// <summary>
    /// The cast throws InvalidCastException for an object that is not a PbxState, while a null
    /// object reaches the typed overload and yields 1.
    /// </summary>
    public int CompareTo(object obj) { return this.CompareTo((PbxState)obj); }

    /// <summary>
    /// The supplied comparer is not consulted; the result matches the typed CompareTo.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      PbxState obj_ = (PbxState)obj;
      if (this != null)
      {
        if ((PbxState)obj != null)
        {
          int a = _tag;
          int b = obj_._tag;
          if (a == b) return 0;
          else
            return (a < b) ? -1 : 1;
        }
        return 1;
      }
      else if ((PbxState)obj != null)
        return -1;
      return 0;
    }

    /// <summary>
    /// The tag is the hash, which keeps hashing consistent with Equals, since equal states share a
    /// tag.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this != null)
        return _tag;
      return 0;
    }

    /// <summary>
    /// Routes through the structural overload using the F# generic equality comparer, which that
    /// overload ignores.
    /// </summary>
    public sealed override int GetHashCode() { return ((IStructuralEquatable)this).GetHashCode(LanguagePrimitives.GenericEqualityComparer); }

    /// <summary>
    /// Compares tags only; the comparer argument is unused.
    /// </summary>
    public bool Equals(PbxState obj, IEqualityComparer comp)
    {
      if (this != null)
      {
        if (obj != null)
        {
          int a = _tag;
          int b = obj._tag;
          return a == b;
        }
        return false;
      }
      else
        return (obj == null);
    }

    /// <summary>
    /// Any argument that is null or not a PbxState gives false before tags are compared.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
      PbxState left = this;
      PbxState right = obj as PbxState;
      if (right != null)
        return left.Equals(right, comp);
      return false;
    }

    /// <summary>
    /// Cases TransferPlaceHold, LargeConferenceActive, ConferenceActive and TransferActive (tags 4,
    /// 6, 10, 11) make every one of these IConnectionState properties false.
    /// </summary>
    bool IConnectionState.IsConnectionStateOffline { get { return ((Tag == 0)); } }

    bool IConnectionState.IsConnectionStateIdle { get { return ((Tag == 1)); } }

    /// <summary>
    /// No PbxState case maps to this state, nor to UBusy, Ring, Rung or UHold.
    /// </summary>
    bool IConnectionState.IsConnectionStateIBusy { get { return false; } }

    bool IConnectionState.IsConnectionStateUBusy { get { return false; } }

    /// <summary>
    /// Only Active (tag 2) counts as all-busy.
    /// </summary>
    bool IConnectionState.IsConnectionStateAllBusy { get { return ((Tag == 2)); } }

    bool IConnectionState.IsConnectionStateRing { get { return false; } }

    bool IConnectionState.IsConnectionStateRung { get { return false; } }

    /// <summary>
    /// True for TransferHold, LargeConferenceHold, LargeConferenceIHold, Hold and ConferenceHold
    /// (tags 3, 5, 7, 8, 9); every other case returns false.
    /// </summary>
    bool IConnectionState.IsConnectionStateIHold { get { { switch (this.Tag) { case 3: return true; case 5: return true; case 7: return true; case 8: return true; case 9: return true; default: return false; } } } }

    bool IConnectionState.IsConnectionStateUHold { get { return false; } }

    /// <summary>
    /// Same tag comparison as the structural overload; a null argument gives false.
    /// </summary>
    public bool Equals(PbxState obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          int a = _tag;
          int b = obj._tag;
          return a == b;
        }
        return false;
      }
      else
        return (obj == null);
    }

    /// <summary>
    /// A null argument or one of another type gives false; otherwise the typed Equals compares
    /// tags.
    /// </summary>
    [DebuggerHidden]
    public sealed override bool Equals(object obj) { var obj_ = obj as PbxState; if (obj_ != null) { return this.Equals(obj_); } return false; }
  }
}
