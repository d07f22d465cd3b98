/*
 * Represents a connection state as one of six fixed cases, each held in a single shared instance,
 * and exposes it through IConnectionState so callers can query the state without knowing this
 * type. Each instance carries only an integer tag from 0 to 5. The Is properties, the
 * IConnectionState members, equality, hashing and ordering all read that tag, so two instances
 * with the same tag behave as the same value. Callers get a case from the static properties and
 * can switch on Tag using the constants in Tags.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;

namespace C9StateMachine
{
  [Serializable]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  [CompilationMapping(SourceConstructFlags.SumType)]
  public sealed class HootState : IEquatable<HootState>, IStructuralEquatable, IComparable<HootState>, IComparable, IStructuralComparable, IConnectionState
  {
    /// <summary>
    /// Case number from 0 to 5, set once in the constructor. It is the only per-instance state and
    /// is the value every comparison, hash and Is check reads.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int _tag;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly HootState _unique_Active = new HootState(0);
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly HootState _unique_AllBusy = new HootState(1);
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly HootState _unique_IBusy = new HootState(2);
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly HootState _unique_Invalid = new HootState(3);
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly HootState _unique_Offline = new HootState(4);
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly HootState _unique_UBusy = new HootState(5);
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(HootState))]
    [DebuggerNonUserCode]
    internal HootState(int _tag) { this._tag = _tag; }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static HootState Active
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
      [DebuggerNonUserCode]
      get => _unique_Active;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsActive
    {
      [DebuggerNonUserCode]
      get => this.Tag == 0;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static HootState AllBusy
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
      [DebuggerNonUserCode]
      get => _unique_AllBusy;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsAllBusy
    {
      [DebuggerNonUserCode]
      get => this.Tag == 1;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static HootState IBusy
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
      [DebuggerNonUserCode]
      get => _unique_IBusy;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsIBusy
    {
      [DebuggerNonUserCode]
      get => this.Tag == 2;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static HootState Invalid
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
      [DebuggerNonUserCode]
      get => _unique_Invalid;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsInvalid
    {
      [DebuggerNonUserCode]
      get => this.Tag == 3;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static HootState Offline
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
      [DebuggerNonUserCode]
      get => _unique_Offline;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsOffline
    {
      [DebuggerNonUserCode]
      get => this.Tag == 4;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static HootState UBusy
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 5)]
      [DebuggerNonUserCode]
      get => _unique_UBusy;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsUBusy
    {
      [DebuggerNonUserCode]
      get => this.Tag == 5;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Tag
    {
      [DebuggerNonUserCode]
      get => _tag;
    }
    /// <summary>The tag numbers of the cases, for switches on Tag.</summary>
    public static class Tags
    {
      /// <summary>
      /// These values must match the number passed to the constructor for each case and the number
      /// each Is property tests, or switches on Tag will take the wrong branch.
      /// </summary>
      public const int Active = 0;
      public const int AllBusy = 1;
      public const int IBusy = 2;
      public const int Invalid = 3;
      public const int Offline = 4;
      public const int UBusy = 5;
    }
    /// <summary>
    /// Gives the debugger text using the same F# structured printer as ToString, with the %+0.8A
    /// format instead of %+A.
    /// </summary>
    [SpecialName]
    [DebuggerNonUserCode]
    internal object __DebugDisplay() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<HootState, string>>(new PrintfFormat<FSharpFunc<HootState, string>, Unit, string, string>("%+0.8A")).Invoke(this);
    public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<HootState, string>>(new PrintfFormat<FSharpFunc<HootState, string>, Unit, string, string, HootState>("%+A")).Invoke(this);
    /// <summary>
    /// Orders by tag because GetHashCode returns _tag. Comparing AllBusy (1) with Offline (4) gives
    /// 1 - 4 = -3, so AllBusy sorts first. A null argument gives 1, which places null before every
    /// case.
    /// </summary>
    public int CompareTo(HootState obj) => (this != null) ? ((obj != null) ? GetHashCode() - obj.GetHashCode() : 1) : ((obj != null) ? -1 : 0);
    /// <summary>
    /// A null argument passes through the cast and compares as above. An object that is not a
    /// HootState throws InvalidCastException.
    /// </summary>
    public int CompareTo(object obj) => this.CompareTo((HootState) obj);
    /// <summary>
    /// The comparer argument is not consulted, so the result matches the typed CompareTo.
    /// </summary>
    public int CompareTo(object obj, IComparer comp) => (this != null) ? (((HootState) obj != null) ? this.GetHashCode() - ((HootState) obj).GetHashCode() : 1) : (((HootState) obj != null) ? -1 : 0);
    /// <summary>
    /// The hash is the tag itself, so the six cases hash to 0 through 5, and the comparer argument
    /// is ignored.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) => (this != null) ? this._tag : 0;
    public sealed override int GetHashCode() => this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    /// <summary>
    /// Two values are equal when their tags match. The comparer is unused because no case carries
    /// fields.
    /// </summary>
    public bool Equals(HootState obj, IEqualityComparer comp)
    {
      if (this == null)
        return obj == null;
      return obj != null && this._tag == obj._tag;
    }

    /// <summary>
    /// Any object that is not a HootState, including null, is unequal.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
      HootState hootState1 = this;
      HootState hootState2 = obj as HootState;
      return (object) hootState2 != null && hootState1.Equals(hootState2, comp);
    }

    /// <summary>
    /// Active answers the idle query, and each other case answers the query of the same name. The
    /// hold and ring queries are always false because HootState has no such cases.
    /// </summary>
    bool IConnectionState.IsConnectionStateOffline => this.Tag == 4;
    bool IConnectionState.IsConnectionStateIBusy => this.Tag == 2;
    bool IConnectionState.IsConnectionStateIdle => this.Tag == 0;
    bool IConnectionState.IsConnectionStateUBusy => this.Tag == 5;
    bool IConnectionState.IsConnectionStateAllBusy => this.Tag == 1;
    bool IConnectionState.IsConnectionStateIHold => false;
    bool IConnectionState.IsConnectionStateUHold => false;
    bool IConnectionState.IsConnectionStateRing => false;
    bool IConnectionState.IsConnectionStateRung => false;
    /// <summary>
    /// Compares tags rather than references, so an instance built with the internal constructor
    /// equals the shared instance of the same case.
    /// </summary>
    public bool Equals(HootState obj) => (this != null) ? ((obj != null) ? this._tag == obj._tag : false) : obj == null;
    public sealed override bool Equals(object obj)
    {
      HootState hootState = obj as HootState;
      return (object) hootState != null && this.Equals(hootState);
    }
  }
}
