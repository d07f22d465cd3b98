/*
 * Two immutable records of boolean flags and a static decision function that maps one record to
 * the other. CdtPrivacyStateMachine.GetPrivacy reads the five flags of a CdtPrivacyPreconditions
 * through nested branches and returns a new CdtPrivacyChange holding DisplayLock and
 * CanClickButton. Both records implement value equality, hashing and ordering over their fields,
 * so equal flag sets compare equal and can serve as dictionary keys or be sorted. No state is kept
 * between calls, and each call returns a fresh result.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

using Microsoft.FSharp.Core;


namespace C9StateMachine {
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class CdtPrivacyPreconditions : IEquatable<CdtPrivacyPreconditions>, System.Collections.IStructuralEquatable, IComparable<CdtPrivacyPreconditions>, IComparable, System.Collections.IStructuralComparable
  {
    /// <summary>
    /// Backing fields are assigned only in the constructor and exposed through read-only
    /// properties, so an instance never changes after construction.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal bool SelfActiveValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal bool PeerActiveValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal bool SelfPrivateValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal bool PeerPrivateValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal bool PeerExclusiveHoldValue;
    [DebuggerNonUserCode()]
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public bool SelfActive {
      get { return this.SelfActiveValue; }
    }
    [DebuggerNonUserCode()]
    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public bool PeerActive {
      get { return this.PeerActiveValue; }
    }
    [DebuggerNonUserCode()]
    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public bool SelfPrivate {
      get { return this.SelfPrivateValue; }
    }
    [DebuggerNonUserCode()]
    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public bool PeerPrivate {
      get { return this.PeerPrivateValue; }
    }
    [DebuggerNonUserCode()]
    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public bool PeerExclusiveHold {
      get { return this.PeerExclusiveHoldValue; }
    }
    /// <summary>
    /// The DynamicDependency attribute tells the trimmer to keep this type's fields and properties,
    /// which reflection-based printing such as the %+A format in ToString reads at run time.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(CdtPrivacyPreconditions))]
    public CdtPrivacyPreconditions(bool selfActive, bool peerActive, bool selfPrivate, bool peerPrivate, bool peerExclusiveHold) {
      this.SelfActiveValue = selfActive;
      this.PeerActiveValue = peerActive;
      this.SelfPrivateValue = selfPrivate;
      this.PeerPrivateValue = peerPrivate;
      this.PeerExclusiveHoldValue = peerExclusiveHold;
    }
    public override string ToString() {
      // The F# %+A format prints the record with each field named, for example SelfActive = true.
      return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<CdtPrivacyPreconditions, string>, Unit, string, string>("%+A")).Invoke(this);
    }
    /// <summary>
    /// A null argument sorts before this instance, so the result is 1. Two non-null instances are
    /// ordered by CdtPrivacyComparer.ComparePrivacyStates.
    /// </summary>
    public int CompareTo(CdtPrivacyPreconditions obj) {
      if (this != null) {
        if (obj != null) {
          return PreconditionComparison.CdtPrivacyComparer.ComparePrivacyStates(this, obj, null);
        }
        return 1;
      }
      if (obj != null) {
        return -1;
      }
      return 0;
    }
    /// <summary>
    /// The hard cast throws InvalidCastException for an object of another type, while null passes
    /// through and gives 1.
    /// </summary>
    public int CompareTo(object obj) {
      return this.CompareTo((CdtPrivacyPreconditions)obj);
    }
    /// <summary>
    /// Non-null pairs are ordered by ComparePrivacyStatesAlt rather than ComparePrivacyStates. The
    /// null handling matches the typed overload.
    /// </summary>
    public int CompareTo(object obj, System.Collections.IComparer comp) {
      var that = (CdtPrivacyPreconditions)obj;
      if (this != null) {
        if (that != null) {
          return PreconditionComparison.CdtPrivacyComparer.ComparePrivacyStatesAlt(this, that, null);
        }
        return 1;
      }
      if (that != null) {
        return -1;
      }
      return 0;
    }
    /// <summary>
    /// Each flag is folded in from the last field to the first as ts = -1640531527 + (bit + (ts
    /// &lt;&lt; 6) + (ts &gt;&gt; 2)). With only PeerExclusiveHold true, the first step gives
    /// -1640531527 + 1 + 0 = -1640531526.
    /// </summary>
    public int GetHashCode(System.Collections.IEqualityComparer comp) {
      if (this != null) {
        int ts = 0;
        ts = -1640531527 + ((this.PeerExclusiveHoldValue ? 1 : 0) + ((ts << 6) + (ts >> 2)));
        ts = -1640531527 + ((this.PeerPrivateValue ? 1 : 0) + ((ts << 6) + (ts >> 2)));
        ts = -1640531527 + ((this.SelfPrivateValue ? 1 : 0) + ((ts << 6) + (ts >> 2)));
        ts = -1640531527 + ((this.PeerActiveValue ? 1 : 0) + ((ts << 6) + (ts >> 2)));
        ts = -1640531527 + ((this.SelfActiveValue ? 1 : 0) + ((ts << 6) + (ts >> 2)));
        return ts;
      }
      return 0;
    }
    public sealed override int GetHashCode() {
      // This uses the same fold as the structural overload, so instances that Equals treats as
      // equal always get the same hash code.
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }
    public bool Equals(CdtPrivacyPreconditions obj, System.Collections.IEqualityComparer comp) {
      if (this == null) {
        return obj == null;
      }
      // All five flags must match. A null argument is never equal.
      return obj != null &&
        this.SelfActiveValue == obj.SelfActiveValue &&
        this.PeerActiveValue == obj.PeerActiveValue &&
        this.SelfPrivateValue == obj.SelfPrivateValue &&
        this.PeerPrivateValue == obj.PeerPrivateValue &&
        this.PeerExclusiveHoldValue == obj.PeerExclusiveHoldValue;
    }
    public bool Equals(object obj, System.Collections.IEqualityComparer comp) {
      // The as cast turns an object of another type into false instead of throwing, unlike
      // CompareTo(object).
      var that = obj as CdtPrivacyPreconditions;
      return that != null && this.Equals(that, comp);
    }
    public bool Equals(CdtPrivacyPreconditions obj) {
      if (this == null) {
        return obj == null;
      }
      return obj != null &&
        this.SelfActiveValue == obj.SelfActiveValue &&
        this.PeerActiveValue == obj.PeerActiveValue &&
        this.SelfPrivateValue == obj.SelfPrivateValue &&
        this.PeerPrivateValue == obj.PeerPrivateValue &&
        this.PeerExclusiveHoldValue == obj.PeerExclusiveHoldValue;
    }
    public sealed override bool Equals(object obj) => obj is CdtPrivacyPreconditions that && this.Equals(that);
  }

  /// <summary>
  /// This is the output of GetPrivacy: whether to show a lock and whether the button accepts
  /// clicks.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class CdtPrivacyChange : IEquatable<CdtPrivacyChange>, System.Collections.IStructuralEquatable, IComparable<CdtPrivacyChange>, IComparable, System.Collections.IStructuralComparable
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool DisplayLockValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool CanClickButtonValue;

    [DebuggerNonUserCode()]
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public bool DisplayLock{
      get{
        return this.DisplayLockValue;
      }
    }

    [DebuggerNonUserCode()]
    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public bool CanClickButton{
      get{
        return this.CanClickButtonValue;
      }
    }
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(CdtPrivacyChange))]
    public CdtPrivacyChange(bool displayLock, bool canClickButton) {
      this.DisplayLockValue = displayLock;
      this.CanClickButtonValue = canClickButton;
    }
    public override string ToString() {
      return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<CdtPrivacyChange, string>, Unit, string, string>("%+A")).Invoke(this);
    }
    /// <summary>
    /// The order is lexicographic, with DisplayLock first and CanClickButton second, and false
    /// sorts before true. For example, (false, true) against (true, false) gives num = 0 - 1 = -1
    /// and returns -1, so results stay in the range -1 to 1.
    /// </summary>
    public int CompareTo(CdtPrivacyChange obj) {
      if (this != null) {
        if (obj != null) {
          var num = (this.DisplayLockValue ? 1 : 0) - (obj.DisplayLockValue ? 1 : 0);
          if (num < 0) return num;
          if (num > 0) return num;
          return (this.CanClickButtonValue ? 1 : 0) - (obj.CanClickButtonValue ? 1 : 0);
        }
        return 1;
      }
      if (obj != null) {
        return -1;
      }
      return 0;
    }
    public int CompareTo(object obj) {
      // This throws InvalidCastException for an object of another type.
      return this.CompareTo((CdtPrivacyChange)obj);
    }
    public int CompareTo(object obj, System.Collections.IComparer comp) {
      var that = (CdtPrivacyChange)obj;
      if (this != null) {
        if (that != null) {
          var num = (this.DisplayLockValue ? 1 : 0) - (that.DisplayLockValue ? 1 : 0);
          if (num < 0) return num;
          if (num > 0) return num;
          return (this.CanClickButtonValue ? 1 : 0) - (that.CanClickButtonValue ? 1 : 0);
        }
        return 1;
      } else if (that != null) {
        return -1;
      } else {
        return 0;
      }
    }
    /// <summary>
    /// This uses the same hash fold as the preconditions record, taking CanClickButton first and
    /// then DisplayLock.
    /// </summary>
    public int GetHashCode(System.Collections.IEqualityComparer comp) {
      if (this != null)
      {
        int ts = 0;
        ts = -1640531527 + ((this.CanClickButtonValue ? 1 : 0) + ((ts << 6) + (ts >> 2)));
        ts = -1640531527 + ((this.DisplayLockValue ? 1 : 0) + ((ts << 6) + (ts >> 2)));

        return ts;
      }
      else
      {
        return 0;
      }
    }
    public sealed override int GetHashCode() {
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }
    public bool Equals(CdtPrivacyChange obj, System.Collections.IEqualityComparer comp) {
      if (this == null) {
        return obj == null;
      } else {
        return (
          obj != null &&
          this.DisplayLockValue == obj.DisplayLockValue &&
          this.CanClickButtonValue == obj.CanClickButtonValue
        );
      }
    }
    public bool Equals(object obj, System.Collections.IEqualityComparer comp) {
      var that = obj as CdtPrivacyChange;
      // An object of another type or null yields false.
      return that != null && this.Equals(that, comp);
    }
    public bool Equals(CdtPrivacyChange obj){
      if (this == null) {
        return obj == null;
      } else {
        return (
          obj != null &&
          this.DisplayLockValue == obj.DisplayLockValue &&
          this.CanClickButtonValue == obj.CanClickButtonValue
        );
      }
    }
    public sealed override bool Equals(object obj) => obj is CdtPrivacyChange that && this.Equals(that);
  }

  [Serializable]
  [CompilationMapping(SourceConstructFlags.ObjectType)]
  public class CdtPrivacyStateMachine {
    /// <summary>
    /// When SelfActive is set, CanClickButton is always true and DisplayLock equals SelfPrivate ||
    /// (PeerActive &amp;&amp; PeerPrivate), with PeerExclusiveHold ignored. When SelfActive is
    /// clear, the two outputs are always opposite. Passing a null state throws
    /// NullReferenceException on the first property read.
    /// </summary>
    public static CdtPrivacyChange GetPrivacy(CdtPrivacyPreconditions state){
        if (state.SelfActive){
          if (state.PeerActive){
            // With both sides active, privacy on either side locks the display. For example,
            // SelfPrivate false with PeerPrivate true reaches the (true, true) branch below.
            if (state.SelfPrivate){
              if (state.PeerPrivate){
                return new CdtPrivacyChange(true, true);
              }
              else{
                return new CdtPrivacyChange(true, true);
              }
            }
            else{
              if (state.PeerPrivate){
                return new CdtPrivacyChange(true, true);
              }
              else{
                // This is the only active-active case without a lock: neither side is private.
                return new CdtPrivacyChange(false, true);
              }
            }
          }
          else{
            // With the peer inactive, only this side's own privacy decides the lock, and
            // PeerPrivate is not consulted.
            if (state.SelfPrivate){
              return new CdtPrivacyChange(true, true);
            }
            else{
              return new CdtPrivacyChange(false, true);
            }
          }
        }
        else{
          // With this side inactive, SelfPrivate is never read. An active peer that holds
          // exclusively or is private locks the display and disables the button.
          if (state.PeerActive){
            // An exclusive hold locks the display even when the peer is not private.
            if (state.PeerExclusiveHold){
              return new CdtPrivacyChange(true, false);
            }
            else{
              if (state.PeerPrivate){
                return new CdtPrivacyChange(true, false);
              }
              else{
                // An active peer that is neither private nor exclusively holding leaves the
                // display unlocked and the button clickable.
                return new CdtPrivacyChange(false, true);
              }
            }
          }
          else{
            // When neither side is active, the result is always unlocked and clickable, whatever
            // the other flags say.
            return new CdtPrivacyChange(false, true);
          }
        }
    }
  }
}
