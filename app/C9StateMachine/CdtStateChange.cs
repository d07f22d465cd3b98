/*
 * Holds one state-machine transition record and gives it value semantics. The record carries a
 * target CdtState, its transition actions, a CrAction, ring actions, two integer identifiers and a
 * click mode. The seven fields are set once in the constructor and afterwards only read through
 * getters. Equality and hashing cover every field, with arrays compared by content through
 * FSharp.Core's structural helpers. Ordering compares state, then actions, then the change action,
 * and from there passes the decision to PreconditionComparison.CdtStateComparer.
 */
using System;
using Microsoft.FSharp.Core;

namespace C9StateMachine {
  /// <summary>
  /// Sealed and without setters, so an instance's field references never change after construction,
  /// though whoever holds the arrays can still change their contents.
  /// </summary>
  [global::System.Serializable]
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
  public sealed class CdtStateChange :
    global::System.IEquatable<global::C9StateMachine.CdtStateChange>, global::System.Collections.IStructuralEquatable,
    global::System.IComparable<global::C9StateMachine.CdtStateChange>, global::System.IComparable, global::System.Collections.IStructuralComparable {
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal global::C9StateMachine.CdtState state;

    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal global::C9StateMachine.CdtTransitionAction[] actions;

    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal global::C9StateMachine.CrAction changeAction;

    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal global::C9StateMachine.RingAction[] ringActions;

    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal int stateMachine;

    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal int rowId;

    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal global::C9StateMachine.ClickHandlerMode clickAction;

    [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::C9StateMachine.CdtStateChange))]
    public CdtStateChange(global::C9StateMachine.CdtState state, global::C9StateMachine.CdtTransitionAction[] actions, global::C9StateMachine.CrAction crAction, global::C9StateMachine.RingAction[] ringAction, int stateMachine, int rowId, global::C9StateMachine.ClickHandlerMode clickAction) {
      this.state = state;
      this.actions = actions;
      this.changeAction = crAction;
      this.ringActions = ringAction;
      this.stateMachine = stateMachine;
      this.rowId = rowId;
      this.clickAction = clickAction;
    }

    /// <summary>
    /// The CompilationMapping index records the field's position, 0 through 6, in the record's
    /// declared order for F# tooling that reads record layout.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
    public global::C9StateMachine.CdtState State {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      get { return this.state; }
    }

    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
    public global::C9StateMachine.CdtTransitionAction[] Actions {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      get { return this.actions; }
    }

    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
    public global::C9StateMachine.CrAction CrAction {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      get { return this.changeAction; }
    }

    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
    public global::C9StateMachine.RingAction[] RingAction {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      get { return this.ringActions; }
    }

    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
    public int StateMachine {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      get { return this.stateMachine; }
    }

    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
    public int RowId {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      get { return this.rowId; }
    }

    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
    public global::C9StateMachine.ClickHandlerMode ClickAction {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      get { return this.clickAction; }
    }

    public override string ToString() {
      // Uses F#'s %+A structured format, so the text lists each field by name with its value.
      return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::C9StateMachine.CdtStateChange, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::C9StateMachine.CdtStateChange, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::C9StateMachine.CdtStateChange>("%+A")).Invoke(this);
    }

    /// <summary>
    /// A null record sorts before any instance and two nulls compare equal; otherwise the first
    /// nonzero field result decides.
    /// </summary>
    public int CompareTo(global::C9StateMachine.CdtStateChange obj) {
      if (!object.ReferenceEquals(this, null)) {
        if (!object.ReferenceEquals(obj, null)) {
          int stateResult;
          global::System.Collections.IComparer comparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
          global::C9StateMachine.CdtState thisState = this.state;
          global::C9StateMachine.CdtState otherState = obj.state;
          // State is compared first with the generic F# comparer, and any nonzero result is
          // returned unchanged.
          stateResult = thisState.CompareTo((object)otherState, comparer);
          if (stateResult < 0) {
            return stateResult;
          }
          else if (stateResult > 0) {
            return stateResult;
          }
          else {
            // The action arrays are compared element by element through FSharp.Core, so two
            // distinct arrays with equal contents give zero.
            int actionsResult = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::C9StateMachine.CdtTransitionAction[]>(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, this.actions, obj.actions);
            if (actionsResult < 0) {
              return actionsResult;
            }
            else if (actionsResult > 0) {
              return actionsResult;
            }
            else {
              comparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
              int changeResult;
              global::C9StateMachine.CrAction thisChange = this.changeAction;
              global::C9StateMachine.CrAction otherChange = obj.changeAction;
              changeResult = thisChange.CompareTo((object)otherChange, comparer);
              // A negative change-action result ends the comparison. Zero and positive results
              // both go to CompareStateChange together with both records, so that call decides the
              // final sign. For example, a changeResult of 1 returns whatever CompareStateChange
              // yields, not necessarily 1.
              if (changeResult < 0) {
                return changeResult;
              }
              else {
                return global::PreconditionComparison.CdtStateComparer.CompareStateChange(this, obj, changeResult, null);
              }
            }
          }
        }
        else {
          // A non-null instance sorts after null.
          return 1;
        }
      }
      else if (!object.ReferenceEquals(obj, null)) {
        return -1;
      }
      else {
        return 0;
      }
    }

    public int CompareTo(object obj) {
      // The cast throws InvalidCastException for an argument of another type. A null argument
      // casts to null and so returns 1 from the typed overload.
      return this.CompareTo((global::C9StateMachine.CdtStateChange)obj);
    }

    /// <summary>
    /// Runs the same chain as the typed CompareTo, but the caller's comparer replaces
    /// GenericComparer for every field and is also passed on to CompareStateChangeWith.
    /// </summary>
    public int CompareTo(object obj, global::System.Collections.IComparer comp) {
      global::C9StateMachine.CdtStateChange other = (global::C9StateMachine.CdtStateChange)obj;
      if (!object.ReferenceEquals(this, null)) {
        if (!object.ReferenceEquals(other, null)) {
          int stateResult;
          global::C9StateMachine.CdtState thisState = this.state;
          global::C9StateMachine.CdtState otherState = other.state;
          stateResult = thisState.CompareTo((object)otherState, comp);
          if (stateResult < 0) {
            return stateResult;
          }
          else if (stateResult > 0) {
            return stateResult;
          }
          else {
            int actionsResult = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::C9StateMachine.CdtTransitionAction[]>(comp, this.actions, other.actions);
            if (actionsResult < 0) {
              return actionsResult;
            }
            else if (actionsResult > 0) {
              return actionsResult;
            }
            else {
              int changeResult;
              global::C9StateMachine.CrAction thisChange = this.changeAction;
              global::C9StateMachine.CrAction otherChange = other.changeAction;
              changeResult = thisChange.CompareTo((object)otherChange, comp);
              if (changeResult < 0) {
                return changeResult;
              }
              else {
                // As in the typed overload, only a negative change-action result returns early;
                // otherwise CdtStateComparer decides using comp.
                return global::PreconditionComparison.CdtStateComparer.CompareStateChangeWith(comp, this, other, changeResult, null);
              }
            }
          }
        }
        else {
          return 1;
        }
      }
      else if (!object.ReferenceEquals(other, null)) {
        return -1;
      }
      else {
        return 0;
      }
    }

    /// <summary>
    /// A null receiver hashes to 0 and matches the null branch of Equals.
    /// </summary>
    public int GetHashCode(global::System.Collections.IEqualityComparer comp) {
      if ((object)(this) == null) {
        return 0;
      }
      else {
        // Field hashes are folded in reverse declaration order, from clickAction to state. Each
        // step computes num = -1640531527 + (h + (num << 6) + (num >> 2)) and wraps on overflow in
        // the default unchecked context. With num at 0 and a click hash of 5, the first step gives
        // -1640531522. Reordering these lines changes every hash value.
        int num = 0;
        num = -1640531527 + (this.clickAction.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        // The integer fields feed their raw values into the mix.
        num = -1640531527 + (this.rowId + ((num << 6) + (num >> 2)));
        num = -1640531527 + (this.stateMachine + ((num << 6) + (num >> 2)));
        // Array hashes are computed from content through FSharp.Core, which keeps them consistent
        // with the element-wise equality in Equals.
        num = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::C9StateMachine.RingAction[]>(comp, this.ringActions) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (this.changeAction.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::C9StateMachine.CdtTransitionAction[]>(comp, this.actions) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (this.state.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        return num;
      }
    }

    public sealed override int GetHashCode() {
      // Uses F#'s GenericEqualityComparer so the default hash agrees with the comparer-based
      // Equals.
      return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Checks the fields in declared order and stops at the first mismatch; a null receiver equals
    /// only a null argument.
    /// </summary>
    public bool Equals(global::C9StateMachine.CdtStateChange obj, global::System.Collections.IEqualityComparer comp) {
      if (!object.ReferenceEquals(this, null)) {
        if (!object.ReferenceEquals(obj, null)) {
          // Every field check, the array checks included, uses the supplied comparer, so a custom
          // comparer changes how nested values are matched.
          return (!this.state.Equals(obj.state, comp)) ? false : (!global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::C9StateMachine.CdtTransitionAction[]>(comp, this.actions, obj.actions)) ? false : (!this.changeAction.Equals(obj.changeAction, comp)) ? false : (!global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::C9StateMachine.RingAction[]>(comp, this.ringActions, obj.ringActions)) ? false : (this.stateMachine != obj.stateMachine) ? false : (this.rowId != obj.rowId) ? false : this.clickAction.Equals(obj.clickAction, comp);
        }
        else {
          return false;
        }
      }
      else {
        return object.ReferenceEquals(obj, null);
      }
    }

    public bool Equals(object obj, global::System.Collections.IEqualityComparer comp) {
      global::C9StateMachine.CdtStateChange current = this;
      // An argument that is null or of another type gives false instead of throwing.
      return !object.ReferenceEquals(obj as global::C9StateMachine.CdtStateChange, null) ? current.Equals((global::C9StateMachine.CdtStateChange)obj, comp) : false;
    }

    public bool Equals(global::C9StateMachine.CdtStateChange obj) {
      // The same reference is equal at once, without any field comparison.
      if ((object)obj == (object)this) {
        return true;
      }
      else {
        // Uses FSharp.Core's ER equality for the arrays, which takes no comparer, and each other
        // field's own Equals. Fields are tested in the same order as the comparer overload.
        return !object.ReferenceEquals(this, null) ? ((!object.ReferenceEquals(obj, null)) ? ((!this.state.Equals(obj.state)) ? false : (!global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::C9StateMachine.CdtTransitionAction[]>(this.actions, obj.actions)) ? false : (!this.changeAction.Equals(obj.changeAction)) ? false : (!global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::C9StateMachine.RingAction[]>(this.ringActions, obj.ringActions)) ? false : (this.stateMachine != obj.stateMachine) ? false : (this.rowId != obj.rowId) ? false : this.clickAction.Equals(obj.clickAction)) : false) : object.ReferenceEquals(obj, null);
      }
    }

    public sealed override bool Equals(object obj) {
      // The as-cast makes a null argument or one of another type return false rather than throw.
      return !object.ReferenceEquals(obj as global::C9StateMachine.CdtStateChange, null) ? this.Equals((global::C9StateMachine.CdtStateChange)obj) : false;
    }
  }
}
