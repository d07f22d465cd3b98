/*
 * Enumerates four field-less cases, each held in one shared instance created when the type is
 * first used. An instance holds only an integer tag from 0 to 3. The Is properties, equality,
 * hashing and ordering all read that tag, so instances with equal tags are interchangeable. There
 * is no constant table for the tags, so code that switches on Tag must use the literal numbers 0
 * to 3.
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
  public sealed class NonMultiCastHootTransitionAction : IEquatable<NonMultiCastHootTransitionAction>, IStructuralEquatable, IComparable<NonMultiCastHootTransitionAction>, IComparable, IStructuralComparable
  {
    /// <summary>
    /// Case number from 0 to 3, assigned once. The Tag property returns it unchanged.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int _tag;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly NonMultiCastHootTransitionAction _unique_AutoDrop = new NonMultiCastHootTransitionAction(0);
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly NonMultiCastHootTransitionAction _unique_GenerateTimeStamp1 = new NonMultiCastHootTransitionAction(1);
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly NonMultiCastHootTransitionAction _unique_GenerateTimeStamp2 = new NonMultiCastHootTransitionAction(2);
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly NonMultiCastHootTransitionAction _unique_RegenerateUniqueCallId = new NonMultiCastHootTransitionAction(3);
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(NonMultiCastHootTransitionAction))]
    [DebuggerNonUserCode]
    internal NonMultiCastHootTransitionAction(int _tag) { this._tag = _tag; }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static NonMultiCastHootTransitionAction AutoDrop
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
      [DebuggerNonUserCode]
      get => _unique_AutoDrop;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsAutoDrop
    {
      [DebuggerNonUserCode]
      get => this.Tag == 0;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static NonMultiCastHootTransitionAction GenerateTimeStamp1
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
      [DebuggerNonUserCode]
      get => _unique_GenerateTimeStamp1;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsGenerateTimeStamp1
    {
      [DebuggerNonUserCode]
      get => this.Tag == 1;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static NonMultiCastHootTransitionAction GenerateTimeStamp2
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
      [DebuggerNonUserCode]
      get => _unique_GenerateTimeStamp2;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsGenerateTimeStamp2
    {
      [DebuggerNonUserCode]
      get => this.Tag == 2;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static NonMultiCastHootTransitionAction RegenerateUniqueCallId
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
      [DebuggerNonUserCode]
      get => _unique_RegenerateUniqueCallId;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsRegenerateUniqueCallId
    {
      [DebuggerNonUserCode]
      get => this.Tag == 3;
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Tag
    {
      [DebuggerNonUserCode]
      get => _tag;
    }
    /// <summary>
    /// Debugger text comes from the same F# printer as ToString, but with the %+0.8A format.
    /// </summary>
    [SpecialName]
    [DebuggerNonUserCode]
    internal object __DebugDisplay() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<NonMultiCastHootTransitionAction, string>>(new PrintfFormat<FSharpFunc<NonMultiCastHootTransitionAction, string>, Unit, string, string>("%+0.8A")).Invoke(this);
    public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<NonMultiCastHootTransitionAction, string>>(new PrintfFormat<FSharpFunc<NonMultiCastHootTransitionAction, string>, Unit, string, string, NonMultiCastHootTransitionAction>("%+A")).Invoke(this);
    /// <summary>
    /// Ordering follows the tag because GetHashCode returns _tag. GenerateTimeStamp2 (2) against
    /// AutoDrop (0) gives 2 - 0 = 2, so AutoDrop sorts first. A null argument yields 1.
    /// </summary>
    public int CompareTo(NonMultiCastHootTransitionAction obj) => (this != null) ? ((obj != null) ? GetHashCode() - obj.GetHashCode() : 1) : ((obj != null) ? -1 : 0);
    /// <summary>
    /// Casts first, so a non-null argument of another type throws InvalidCastException before any
    /// comparison.
    /// </summary>
    public int CompareTo(object obj) => this.CompareTo((NonMultiCastHootTransitionAction) obj);
    /// <summary>
    /// Ignores the comparer and returns the same tag difference as the typed overload.
    /// </summary>
    public int CompareTo(object obj, IComparer comp) => (this != null) ? (((NonMultiCastHootTransitionAction) obj != null) ? this.GetHashCode() - ((NonMultiCastHootTransitionAction) obj).GetHashCode() : 1) : (((NonMultiCastHootTransitionAction) obj != null) ? -1 : 0);
    /// <summary>
    /// The hash equals the tag, giving 0 to 3 for the four cases.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) => (this != null) ? this._tag : 0;
    public sealed override int GetHashCode() => this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    /// <summary>
    /// Tags decide equality. The comparer is unused because no case holds data.
    /// </summary>
    public bool Equals(NonMultiCastHootTransitionAction obj, IEqualityComparer comp)
    {
      if (this == null)
        return obj == null;
      return obj != null && this._tag == obj._tag;
    }

    /// <summary>
    /// Returns false for null or for any object of another type before delegating.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
      NonMultiCastHootTransitionAction multiCastHootTransitionAction1 = this;
      NonMultiCastHootTransitionAction multiCastHootTransitionAction2 = obj as NonMultiCastHootTransitionAction;
      return (object) multiCastHootTransitionAction2 != null && multiCastHootTransitionAction1.Equals(multiCastHootTransitionAction2, comp);
    }

    /// <summary>
    /// Compares tags, not references, so a separately constructed instance with tag 3 still equals
    /// RegenerateUniqueCallId.
    /// </summary>
    public bool Equals(NonMultiCastHootTransitionAction obj) => (this != null) ? ((obj != null) ? this._tag == obj._tag : false) : obj == null;
    /// <summary>
    /// Null and objects of other types compare unequal here rather than throwing.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
      NonMultiCastHootTransitionAction multiCastHootTransitionAction = obj as NonMultiCastHootTransitionAction;
      return (object) multiCastHootTransitionAction != null && this.Equals(multiCastHootTransitionAction);
    }
  }
}
