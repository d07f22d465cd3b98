using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;

namespace C9StateMachine {

/// <summary>
/// <para>Represents the runtime representation of a discriminated union.</para>
/// </summary>
/// <exclude/>
[CompilationMapping(SourceConstructFlags.SumType)]
[DebuggerDisplay("{__DebugDisplay(),nq}")]
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
[Serializable]
public sealed class CdtTransitionAction : IEquatable<CdtTransitionAction>, IComparable<CdtTransitionAction>, IComparable, IStructuralEquatable, IStructuralComparable {
  /// <summary>The AutoDrop case of <see cref="C9StateMachine.CdtTransitionAction"/>.</summary>
  /// <category index="0">Static value constructors</category>
  /// <returns>The one <see cref="C9StateMachine.CdtTransitionAction"/> instance for this case.</returns>
  [DebuggerNonUserCode]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static CdtTransitionAction AutoDrop { [CompilationMapping(SourceConstructFlags.UnionCase, 0)] [DebuggerNonUserCode] get { return _unique_AutoDrop; } }
  /// <summary>Returns true if this is a AutoDrop value.</summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  [DebuggerNonUserCode]
  public bool IsAutoDrop { [DebuggerNonUserCode] get { return this.Tag == 0; } }
  /// <summary>The AutoDropConfHold case of <see cref="C9StateMachine.CdtTransitionAction"/>.</summary>
  /// <category index="0">Static value constructors</category>
  /// <returns>The one <see cref="C9StateMachine.CdtTransitionAction"/> instance for this case.</returns>
  [DebuggerNonUserCode]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static CdtTransitionAction AutoDropConfHold { [CompilationMapping(SourceConstructFlags.UnionCase, 1)] [DebuggerNonUserCode] get { return _unique_AutoDropConfHold; } }
  /// <summary>Returns true if this is a AutoDropConfHold value.</summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  [DebuggerNonUserCode]
  public bool IsAutoDropConfHold { [DebuggerNonUserCode] get { return this.Tag == 1; } }
  /// <summary>The CanConfHold case of <see cref="C9StateMachine.CdtTransitionAction"/>.</summary>
  /// <category index="0">Static value constructors</category>
  /// <returns>The one <see cref="C9StateMachine.CdtTransitionAction"/> instance for this case.</returns>
  [DebuggerNonUserCode]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static CdtTransitionAction CanConfHold { [CompilationMapping(SourceConstructFlags.UnionCase, 2)] [DebuggerNonUserCode] get { return _unique_CanConfHold; } }
  /// <summary>Returns true if this is a CanConfHold value.</summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  [DebuggerNonUserCode]
  public bool IsCanConfHold { [DebuggerNonUserCode] get { return this.Tag == 2; } }
  /// <summary>The CanHold case of <see cref="C9StateMachine.CdtTransitionAction"/>.</summary>
  /// <category index="0">Static value constructors</category>
  /// <returns>The one <see cref="C9StateMachine.CdtTransitionAction"/> instance for this case.</returns>
  [DebuggerNonUserCode]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static CdtTransitionAction CanHold { [CompilationMapping(SourceConstructFlags.UnionCase, 3)] [DebuggerNonUserCode] get { return _unique_CanHold; } }
  /// <summary>Returns true if this is a CanHold value.</summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  [DebuggerNonUserCode]
  public bool IsCanHold { [DebuggerNonUserCode] get { return this.Tag == 3; } }
  /// <summary>The CanXferHold case of <see cref="C9StateMachine.CdtTransitionAction"/>.</summary>
  /// <category index="0">Static value constructors</category>
  /// <returns>The one <see cref="C9StateMachine.CdtTransitionAction"/> instance for this case.</returns>
  [DebuggerNonUserCode]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static CdtTransitionAction CanXferHold { [CompilationMapping(SourceConstructFlags.UnionCase, 4)] [DebuggerNonUserCode] get { return _unique_CanXferHold; } }
  /// <summary>Returns true if this is a CanXferHold value.</summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  [DebuggerNonUserCode]
  public bool IsCanXferHold { [DebuggerNonUserCode] get { return this.Tag == 4; } }
  /// <summary>The DisplayError case of <see cref="C9StateMachine.CdtTransitionAction"/>.</summary>
  /// <category index="0">Static value constructors</category>
  /// <returns>The one <see cref="C9StateMachine.CdtTransitionAction"/> instance for this case.</returns>
  [DebuggerNonUserCode]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static CdtTransitionAction DisplayError { [CompilationMapping(SourceConstructFlags.UnionCase, 5)] [DebuggerNonUserCode] get { return _unique_DisplayError; } }
  /// <summary>Returns true if this is a DisplayError value.</summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  [DebuggerNonUserCode]
  public bool IsDisplayError { [DebuggerNonUserCode] get { return this.Tag == 5; } }
  /// <summary>The HsAnswered case of <see cref="C9StateMachine.CdtTransitionAction"/>.</summary>
  /// <category index="0">Static value constructors</category>
  /// <returns>The one <see cref="C9StateMachine.CdtTransitionAction"/> instance for this case.</returns>
  [DebuggerNonUserCode]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static CdtTransitionAction HsAnswered { [CompilationMapping(SourceConstructFlags.UnionCase, 6)] [DebuggerNonUserCode] get { return _unique_HsAnswered; } }
  /// <summary>Returns true if this is a HsAnswered value.</summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  [DebuggerNonUserCode]
  public bool IsHsAnswered { [DebuggerNonUserCode] get { return this.Tag == 6; } }
  /// <summary>The HsMissed case of <see cref="C9StateMachine.CdtTransitionAction"/>.</summary>
  /// <category index="0">Static value constructors</category>
  /// <returns>The one <see cref="C9StateMachine.CdtTransitionAction"/> instance for this case.</returns>
  [DebuggerNonUserCode]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static CdtTransitionAction HsMissed { [CompilationMapping(SourceConstructFlags.UnionCase, 7)] [DebuggerNonUserCode] get { return _unique_HsMissed; } }
  /// <summary>Returns true if this is a HsMissed value.</summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  [DebuggerNonUserCode]
  public bool IsHsMissed { [DebuggerNonUserCode] get { return this.Tag == 7; } }
  /// <summary>The HsReceived case of <see cref="C9StateMachine.CdtTransitionAction"/>.</summary>
  /// <category index="0">Static value constructors</category>
  /// <returns>The one <see cref="C9StateMachine.CdtTransitionAction"/> instance for this case.</returns>
  [DebuggerNonUserCode]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static CdtTransitionAction HsReceived { [CompilationMapping(SourceConstructFlags.UnionCase, 8)] [DebuggerNonUserCode] get { return _unique_HsReceived; } }
  /// <summary>Returns true if this is a HsReceived value.</summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  [DebuggerNonUserCode]
  public bool IsHsReceived { [DebuggerNonUserCode] get { return this.Tag == 8; } }
  /// <summary>The HsStart case of <see cref="C9StateMachine.CdtTransitionAction"/>.</summary>
  /// <category index="0">Static value constructors</category>
  /// <returns>The one <see cref="C9StateMachine.CdtTransitionAction"/> instance for this case.</returns>
  [DebuggerNonUserCode]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static CdtTransitionAction HsStart { [CompilationMapping(SourceConstructFlags.UnionCase, 9)] [DebuggerNonUserCode] get { return _unique_HsStart; } }
  /// <summary>Returns true if this is a HsStart value.</summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  [DebuggerNonUserCode]
  public bool IsHsStart { [DebuggerNonUserCode] get { return this.Tag == 9; } }
  /// <summary>The HsStop case of <see cref="C9StateMachine.CdtTransitionAction"/>.</summary>
  /// <category index="0">Static value constructors</category>
  /// <returns>The one <see cref="C9StateMachine.CdtTransitionAction"/> instance for this case.</returns>
  [DebuggerNonUserCode]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static CdtTransitionAction HsStop { [CompilationMapping(SourceConstructFlags.UnionCase, 10)] [DebuggerNonUserCode] get { return _unique_HsStop; } }
  /// <summary>Returns true if this is a HsStop value.</summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  [DebuggerNonUserCode]
  public bool IsHsStop { [DebuggerNonUserCode] get { return this.Tag == 10; } }
  /// <summary><para>Returns the integer tag for this value.</para><para>Use the static, named instances of this type to construct and match against values of this type.</para></summary>
  /// <returns>An integer tag for the case.</returns>
  /// <category>Discriminant Properties</category>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  [DebuggerNonUserCode]
  public int Tag { [DebuggerNonUserCode] get { return this._tag; } }
  /// <exclude/>
  [SpecialName]
  [DebuggerNonUserCode]
  internal object __DebugDisplay() {
    // The debugger view uses the %+0.8A format and the ToString method uses %+A. Both print the
    // case name through FSharp.Core, so changing a case name changes what is displayed and logged.
    return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<CdtTransitionAction,string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<CdtTransitionAction,string>,global::Microsoft.FSharp.Core.Unit,string,string,string>("%+0.8A")).Invoke(this);
  }
  /// <summary>Prints using the printf %A format</summary>
  /// <category>Display</category>
  public override string ToString() {
    // The output is the case name, for example "HsStop", and not the tag, so text built from it
    // depends on the case names and not on their order.
    return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<CdtTransitionAction,string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<CdtTransitionAction,string>,global::Microsoft.FSharp.Core.Unit,string,string,CdtTransitionAction>("%+A")).Invoke(this);
  }
  /// <summary>Compares this value with another value by case order.</summary>
  /// <returns>Zero if both are the same case, otherwise the difference of their tags.</returns>
  [DebuggerNonUserCode]
  public int CompareTo(CdtTransitionAction obj) {
    // Each case is a single shared instance, so two references to the same case usually hit this
    // shortcut. The tag comparison below still covers instances of the same case made through the
    // internal constructor.
    if ((object)this == (object)obj) {
      return 0;
    } else if (obj is null) {
      return 1;
    } else {
      int tag1 = this._tag;
      int tag2 = obj._tag;
      if (tag1 == tag2) return 0;
      else return tag1 - tag2;
    }
  }
  /// <summary>Compares this value with another object by case order.</summary>
  [DebuggerNonUserCode]
  public int CompareTo(object obj) {
    // A non-null argument that is not a CdtTransitionAction makes this cast throw
    // InvalidCastException, and a null argument falls through to the typed overload, which returns
    // 1, so null always sorts before any case.
    return CompareTo((CdtTransitionAction)obj);
  }
  /// <summary>Compares this value with another object by case order.</summary>
  /// <param name="obj">An object.</param>
  /// <param name="comp">The comparer.</param>
  [DebuggerNonUserCode]
  public int CompareTo(object obj, global::System.Collections.IComparer comp) {
    // The cast runs before the reference check, so a wrong-typed argument throws here even when it
    // would otherwise compare unequal. The comparer argument is never consulted, because a case
    // carries no fields to compare.
    CdtTransitionAction objTyped = (CdtTransitionAction)obj;
    if ((object)this == obj) {
      return 0;
    } else if ((object)objTyped == null) {
      return 1;
    } else {
      int tag1 = this._tag;
      int tag2 = objTyped._tag;
      if (tag1 == tag2) return 0;
      else return tag1 - tag2;
    }
  }
  /// <summary>Gets a structural hashcode for this value.</summary>
  /// <param name="comp">The equality comparer.</param>
  [DebuggerNonUserCode]
  public int GetHashCode(global::System.Collections.IEqualityComparer comp) {
    // The hash is just the tag, 0 to 10, so it is the same as the case order and matches Equals,
    // which also compares tags alone.
    if ((object)this == null) {
      return 0;
    } else {
      return this._tag;
    }
  }
  /// <summary>Gets a hashcode compatible with <c>System.Object.Equals()</c>.</summary>
  /// <returns>A hashcode compatible with <c>System.Object.Equals()</c>.</returns>
  [DebuggerNonUserCode]
  public sealed override int GetHashCode() {
    // Routing through the structural overload keeps GetHashCode and GetHashCode(IEqualityComparer)
    // giving the same value, which dictionaries and sets rely on to agree with Equals.
    return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
  }
  /// <summary>
  /// <para>Determines if this value has the same structure, contents and type as the structure, contents and type of another value.</para>
  /// </summary>
  /// <param name="obj">An object.</param>
  /// <param name="comp">The equality comparer.</param>
  /// <returns><c>true</c> if this value has the same structure, contents and type as the structure, contents and type of another value.</returns>
  /// <category>Structural Equality</category>
  [DebuggerNonUserCode]
  public bool Equals(CdtTransitionAction obj, global::System.Collections.IEqualityComparer comp) {
    // Equality looks only at the tag, so any two instances with the same tag are equal whether or
    // not they are the shared case instance. The comparer is ignored because a case has no fields.
    if ((object)this == null) {
      return (object)obj == null;
    } else if ((object)obj  == null) {
      return false;
    } else {
      int tag1 = this._tag;
      int tag2 = obj._tag;
      return tag1 == tag2;
    }
  }
  /// <summary>
  /// <para>Determines if this value has the same structure, contents and type as the structure, contents and type of another value.</para>
  /// </summary>
  /// <param name="obj">An object.</param>
  /// <param name="comp">The equality comparer.</param>
  /// <returns><c>true</c> if this value has the same structure, contents and type as the structure, contents and type of another value.</returns>
  /// <category>Structural Equality</category>
  /// <exclude/>
  [DebuggerNonUserCode]
  public bool Equals(object obj, global::System.Collections.IEqualityComparer comp) {
    // Objects of any other type, and null, are unequal rather than throwing, unlike
    // CompareTo(object).
    if (obj is CdtTransitionAction other) {
      return Equals(other, comp);
    }
    return false;
  }
  /// <summary>
  /// <para>Determines if this value has the same structure, contents and type as the structure, contents and type of another value.</para>
  /// </summary>
  /// <param name="obj">An object.</param>
  /// <returns><c>true</c> if this value has the same structure, contents and type as the structure, contents and type of another value.</returns>
  /// <category>Structural Equality</category>
  [DebuggerNonUserCode]
  public bool Equals(CdtTransitionAction obj) {
    // Same rule as the structural overload: null equals only null, and otherwise the tags decide.
    if ((object)this == null) {
      return (object)obj == null;
    } else if ((object)obj == null) {
      return false;
    } else {
      int tag1 = this._tag;
      int tag2 = obj._tag;
      return tag1 == tag2;
    }
  }
  /// <summary>Determines if this value has the same type as another value, and satisfies the <c>System.IEquatable.Equals</c> method on the <c>IEquatable</c> interface for this type.</summary>
  /// <returns><c>true</c> if this value has the same type as another value, and satisfies the  <c>System.IEquatable.Equals</c> method on the <c>IEquatable</c> interface for this type.</returns>
  /// <category>Structural Equality</category>
  [DebuggerNonUserCode]
  public sealed override bool Equals(object obj) {
    // Called by Object.Equals users such as non-generic collections. It forwards to the typed
    // overload so both paths give the same answer.
    if (obj is CdtTransitionAction other) {
      return Equals(other);
    }
    return false;
  }
  /// <summary>
  /// The tag is the only state an instance has. Comparison, equality and hashing all read it, so
  /// its numbering defines the sort order.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal readonly int _tag;
  /// <summary>
  /// The tags 0 to 10 follow the alphabetical order of the cases. Inserting or reordering a case
  /// shifts the tags, which changes the CompareTo results and the hash codes for every later case.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal static readonly CdtTransitionAction _unique_AutoDrop = new CdtTransitionAction(0);
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal static readonly CdtTransitionAction _unique_AutoDropConfHold = new CdtTransitionAction(1);
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal static readonly CdtTransitionAction _unique_CanConfHold = new CdtTransitionAction(2);
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal static readonly CdtTransitionAction _unique_CanHold = new CdtTransitionAction(3);
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal static readonly CdtTransitionAction _unique_CanXferHold = new CdtTransitionAction(4);
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal static readonly CdtTransitionAction _unique_DisplayError = new CdtTransitionAction(5);
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal static readonly CdtTransitionAction _unique_HsAnswered = new CdtTransitionAction(6);
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal static readonly CdtTransitionAction _unique_HsMissed = new CdtTransitionAction(7);
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal static readonly CdtTransitionAction _unique_HsReceived = new CdtTransitionAction(8);
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal static readonly CdtTransitionAction _unique_HsStart = new CdtTransitionAction(9);
  /// <summary>
  /// The highest tag is 10. Each Is property tests one fixed tag, so any new case needs a new tag
  /// and its own property.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal static readonly CdtTransitionAction _unique_HsStop = new CdtTransitionAction(10);
  /// <summary>
  /// The DynamicDependency attribute keeps the fields, nested types and properties when the code is
  /// trimmed, because FSharp.Core printing finds the cases by reflection.
  /// </summary>
  [DebuggerNonUserCode]
  [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(CdtTransitionAction))]
  internal CdtTransitionAction(int _tag) {
    // No range check is done here. Only the static fields above call this constructor, with the
    // tags 0 to 10.
    this._tag = _tag;
  }
}
}
