/*
 * Defines a three-case TV audio connection state, an eight-field precondition record for CdtBoxOn,
 * and a rule table that maps that record to a CdtStateChange. TvAudioState values are shared
 * singletons whose integer tag drives equality, ordering, hashing and the IConnectionState
 * queries. CdtStateMachineFive.GetState reads the record's flags through nested branches and
 * returns the first rule it reaches, each tagged with a group id and a rule id. The record's
 * ordering, its comparer-based equality and its hashing partly hand off to CdtBoxOnStateComparer,
 * while its plain Equals checks every field itself.
 */
namespace C9StateMachine {
  using System;
  using System.Collections;
  using System.Diagnostics;
  using System.Diagnostics.CodeAnalysis;
  using System.Runtime.CompilerServices;
  using System.Runtime.InteropServices;
  using Microsoft.FSharp.Core;
  using PreconditionComparison;

  /// <summary>
  /// Each case is a single shared instance created once in a static field, so the tag alone tells
  /// the cases apart: 0 is Offline, 1 is Idle, 2 is UBusy.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  [CompilationMapping(SourceConstructFlags.SumType)]
  public sealed class TvAudioState :
    IEquatable<TvAudioState>, IStructuralEquatable, IComparable<TvAudioState>,
    IComparable, IStructuralComparable, IConnectionState {
    /// <summary>
    /// Case number fixed at construction; every comparison, hash and case test reads only this
    /// value.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int _tag;

    /// <summary>
    /// Singleton for tag 0, returned by Offline; Idle and UBusy below follow the same pattern with
    /// tags 1 and 2.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TvAudioState _unique_Offline = new 
      TvAudioState(0);

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static TvAudioState Offline {
      [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
      [DebuggerNonUserCode]
      get {
        return C9StateMachine.TvAudioState._unique_Offline;
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsOffline {
      [DebuggerNonUserCode]
      get {
        return this.Tag == 0;
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TvAudioState _unique_Idle = new TvAudioState(1);

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static TvAudioState Idle {
      [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
      [DebuggerNonUserCode]
      get {
        return C9StateMachine.TvAudioState._unique_Idle;
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsIdle {
      [DebuggerNonUserCode]
      get {
        return this.Tag == 1;
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly TvAudioState _unique_UBusy = new TvAudioState(2);

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static TvAudioState UBusy {
      [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
      [DebuggerNonUserCode]
      get {
        return C9StateMachine.TvAudioState._unique_UBusy;
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsUBusy {
      [DebuggerNonUserCode]
      get {
        return this.Tag == 2;
      }
    }

    /// <summary>
    /// Internal, so outside code reaches values only through the three singletons; an instance
    /// built with a tag outside 0 to 2 would answer false to every IsX test and IConnectionState
    /// query.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TvAudioState))]
    [DebuggerNonUserCode]
    internal TvAudioState(int _tag) {
      this._tag = _tag;
    }

    /// <summary>
    /// Public view of _tag; the IsX properties and the IConnectionState flags all test it by
    /// number.
    /// </summary>
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Tag {
      [DebuggerNonUserCode]
      get {
        return this._tag;
      }
    }

    /// <summary>
    /// Used by the DebuggerDisplay attribute; formats this value through FSharp.Core's structured
    /// %A printer, as ToString below does.
    /// </summary>
    [SpecialName]
    [DebuggerNonUserCode]
    internal object __DebugDisplay() {
      return ExtraTopLevelOperators.PrintFormatToString<
        FSharpFunc<TvAudioState, string>>(new 
        PrintfFormat<FSharpFunc<TvAudioState, string>, Unit, string, 
        string, string>("%+0.8A")).Invoke(this);
    }

    public override string ToString() {
      return ExtraTopLevelOperators.PrintFormatToString<
        FSharpFunc<TvAudioState, string>>(new 
        PrintfFormat<FSharpFunc<TvAudioState, string>, Unit, string, 
        string, TvAudioState>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders by tag, so Offline &lt; Idle &lt; UBusy, and a null argument sorts before any value,
    /// giving 1. Example: Idle.CompareTo(UBusy) compares 1 with 2 and returns -1.
    /// </summary>
    public int CompareTo(TvAudioState obj) {
      if (this != null) {
        if (obj != null) {
          int tag = this._tag;
          int tag1 = obj._tag;
          return tag != tag1 ? tag < tag1 ? -1 : 1 : 0;
        }
        else
          return 1;
      }
      else return obj != null ? -1 : 0;
    }

    /// <summary>
    /// The cast throws InvalidCastException for a non-TvAudioState argument; a null argument
    /// becomes a null TvAudioState and yields 1.
    /// </summary>
    public int CompareTo(object obj) {
      return this.CompareTo((TvAudioState) obj);
    }

    /// <summary>
    /// Same tag ordering as the typed overload; comp is not consulted because the tag is a plain
    /// int.
    /// </summary>
    public int CompareTo(object obj, IComparer comp) {
      TvAudioState tvAudioState = this;
      TvAudioState second = (TvAudioState) obj;
      if (tvAudioState != null) {
        if (second != null) {
          int tag1 = tvAudioState._tag;
          int tag2 = second._tag;
          return tag1 != tag2 ? tag1 < tag2 ? -1 : 1 : 0;
        }
        else
          return 1;
      }
      else
        return second != null ? -1 : 0;
    }

    /// <summary>
    /// The hash is the tag itself (0, 1 or 2), which keeps it consistent with tag-based equality;
    /// comp is ignored.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) {
      return this is TvAudioState tvAudioState ? tvAudioState._tag : 0;
    }

    public sealed override int GetHashCode() {
      return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Two values are equal exactly when their tags match, which for the singletons means the same
    /// case.
    /// </summary>
    public bool Equals(TvAudioState obj, IEqualityComparer comp) {
      if (this != null) {
        if (obj != null) {
          int tag = this._tag;
          int tag1 = obj._tag;
          return tag == tag1;
        }
        else
          return false;
      }
      else return obj == null;
    }

    public bool Equals(object obj, IEqualityComparer comp) {
      return obj is TvAudioState tvAudioState && this.Equals(tvAudioState, comp);
    }

    /// <summary>
    /// Of the nine IConnectionState flags implemented here, three can be true, one per case; the
    /// other six are fixed to false.
    /// </summary>
    bool IConnectionState.IsConnectionStateOffline
    {
      get {
        return this is TvAudioState tvAudioState && tvAudioState.Tag == 0;
      }
    }

    bool IConnectionState.IsConnectionStateIdle
    {
      get {
        return this is TvAudioState tvAudioState && tvAudioState.Tag == 1;
      }
    }

    /// <summary>
    /// This type has no IBusy case, so this flag and the AllBusy, Ring, Rung, IHold and UHold flags
    /// below return false for every value.
    /// </summary>
    bool IConnectionState.IsConnectionStateIBusy
    {
      get {
        return false;
      }
    }

    bool IConnectionState.IsConnectionStateUBusy
    {
      get {
        return this is TvAudioState tvAudioState && tvAudioState.Tag == 2;
      }
    }

    bool IConnectionState.IsConnectionStateAllBusy
    {
      get {
        return false;
      }
    }

    bool IConnectionState.IsConnectionStateRing
    {
      get {
        return false;
      }
    }

    bool IConnectionState.IsConnectionStateRung
    {
      get {
        return false;
      }
    }

    bool IConnectionState.IsConnectionStateIHold
    {
      get {
        return false;
      }
    }

    bool IConnectionState.IsConnectionStateUHold
    {
      get {
        return false;
      }
    }

    public bool Equals(TvAudioState obj) {
      if (this != null) {
        if (obj != null) {
          int tag = this._tag;
          int tag1 = obj._tag;
          return tag == tag1;
        }
        else
          return false;
      }
      else return obj == null;
    }

    public sealed override bool Equals(object obj) {
      return obj is TvAudioState tvAudioState && this.Equals(tvAudioState);
    }
  }

  /// <summary>
  /// Immutable input for GetState: the previous CdtState plus seven Boolean flags for the Gw, Peer
  /// and Self sides and the far end. Fields are set once by the constructor and exposed through
  /// read-only properties.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class CdtBoxOnStatePreconditions : 
    IEquatable<CdtBoxOnStatePreconditions>, IStructuralEquatable, 
    IComparable<CdtBoxOnStatePreconditions>, IComparable, 
    IStructuralComparable {
    /// <summary>
    /// Takes part in equality, hashing and ordering, but GetState never reads it, so two records
    /// that differ only here map to the same state change.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal CdtState previousStateValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool gwConnectedFlag;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool gwMicFlag;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool hasFarEndFlag;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool peerConnectedFlag;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool peerMicFlag;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool selfConnectedFlag;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool selfMicFlag;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public CdtState PreviousState {
      [DebuggerNonUserCode]
      get {
        return this.previousStateValue;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public bool GwConnected {
      [DebuggerNonUserCode]
      get {
        return this.gwConnectedFlag;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public bool GwMic {
      [DebuggerNonUserCode]
      get {
        return this.gwMicFlag;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public bool HasFarEnd {
      [DebuggerNonUserCode]
      get {
        return this.hasFarEndFlag;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public bool PeerConnected {
      [DebuggerNonUserCode]
      get {
        return this.peerConnectedFlag;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public bool PeerMic {
      [DebuggerNonUserCode]
      get {
        return this.peerMicFlag;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public bool SelfConnected {
      [DebuggerNonUserCode]
      get {
        return this.selfConnectedFlag;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 7)]
    public bool SelfMic {
      [DebuggerNonUserCode]
      get {
        return this.selfMicFlag;
      }
    }

    /// <summary>
    /// Stores each argument unchanged and rejects no combination, so GetState has to give a result
    /// for all 128 combinations of the seven flags.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(CdtBoxOnStatePreconditions))]
    public CdtBoxOnStatePreconditions(
      CdtState previousState,
      bool gwConnected,
      bool gwMic,
      bool hasFarEnd,
      bool peerConnected,
      bool peerMic,
      bool selfConnected,
      bool selfMic) {
      this.previousStateValue = previousState;
      this.gwConnectedFlag = gwConnected;
      this.gwMicFlag = gwMic;
      this.hasFarEndFlag = hasFarEnd;
      this.peerConnectedFlag = peerConnected;
      this.peerMicFlag = peerMic;
      this.selfConnectedFlag = selfConnected;
      this.selfMicFlag = selfMic;
    }

    public override string ToString() {
      return ExtraTopLevelOperators.PrintFormatToString<
        FSharpFunc<CdtBoxOnStatePreconditions, string>>(new 
        PrintfFormat<FSharpFunc<CdtBoxOnStatePreconditions, string>, 
        Unit, string, string, CdtBoxOnStatePreconditions>("%+A"))
        .Invoke(this);
    }

    /// <summary>
    /// Lexicographic ordering: PreviousState first, using the generic comparer, then GwConnected,
    /// then GwMic, with the remaining fields left to CdtBoxOnStateComparer.CompareBoxStates. A
    /// non-null record ranks above a null argument.
    /// </summary>
    public int CompareTo(CdtBoxOnStatePreconditions obj) {
      if (this != null) {
        if (obj != null) {
          int i;
          IComparer genericComparer = LanguagePrimitives.GenericComparer;
          CdtState previousState = this.previousStateValue;
          CdtState other = obj.previousStateValue;
          if ((i = previousState.CompareTo(other, genericComparer)) < 
             0
            || i > 0)
            return i;
          bool mine = this.gwConnectedFlag;
          bool flag = obj.gwConnectedFlag;
          int num1;
          // Bools count as 0 and 1, so false sorts before true: this true and obj false gives 1 -
          // 0 = 1 and returns at once, while equal flags give 0 and move on to the next field.
          if ((num1 = (mine ? 1 : 0) - (flag ? 1 : 0)) < 0 || num1 > 0)
            return num1;
          mine = this.gwMicFlag;
          flag = obj.gwMicFlag;
          int num2;
          if ((num2 = (mine ? 1 : 0) - (flag ? 1 : 0)) < 0 || num2 > 0)
            return num2;
          // Reached only when PreviousState, GwConnected and GwMic all tie.
          return CdtBoxOnStateComparer.CompareBoxStates(this, obj, null);
        }
        else
          return 1;
      }
      else return obj != null ? -1 : 0;
    }

    public int CompareTo(object obj) {
      return this.CompareTo((CdtBoxOnStatePreconditions) obj);
    }

    /// <summary>
    /// Same field order as the typed overload, but it passes comp to the PreviousState comparison
    /// and finishes with CompareBoxStatesAlt instead of CompareBoxStates; the cast throws for a
    /// non-record argument.
    /// </summary>
    public int CompareTo(object obj, IComparer comp) {
      CdtBoxOnStatePreconditions precondition = (CdtBoxOnStatePreconditions)
        obj;
      CdtBoxOnStatePreconditions stateMachine1 = this;
      if (stateMachine1 != null) {
        if (precondition != null) {
          int num;
          CdtState previousState = stateMachine1.previousStateValue;
          CdtState other = precondition.previousStateValue;
          if ((num = previousState.CompareTo(other, comp)) < 0 || num > 
            0)
            return num;
          bool mine = stateMachine1.gwConnectedFlag;
          bool flag = precondition.gwConnectedFlag;
          int num1;
          if ((num1 = (mine ? 1 : 0) - (flag ? 1 : 0)) < 0 || num1 > 0)
            return num1;
          mine = stateMachine1.gwMicFlag;
          flag = precondition.gwMicFlag;
          int num2;
          if ((num2 = (mine ? 1 : 0) - (flag ? 1 : 0)) < 0 || num2 > 0)
            return num2;
          return CdtBoxOnStateComparer.CompareBoxStatesAlt(stateMachine1, 
            precondition, null);
        }
        else
          return 1;
      }
      else return precondition != null ? -1 : 0;
    }

    /// <summary>
    /// Hashing is handed entirely to CdtBoxOnStateComparer.GetBoxStateHash together with the given
    /// comparer.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) {
      CdtBoxOnStatePreconditions stateMachine = this;
      if (stateMachine != null)
        return CdtBoxOnStateComparer.GetBoxStateHash(comp, stateMachine, null);
      else
        return 0;
    }

    public sealed override int GetHashCode() {
      return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Hands off to BoxStatesEqual even when obj is null; the plain Equals overload below compares
    /// the fields directly instead.
    /// </summary>
    public bool Equals(CdtBoxOnStatePreconditions obj, IEqualityComparer comp) {
      if (this != null)
        return CdtBoxOnStateComparer.BoxStatesEqual(this, obj, comp, null);
      else
        return obj == null;
    }

    public bool Equals(object obj, IEqualityComparer comp) {
      return obj is CdtBoxOnStatePreconditions other 
        && this.Equals(other, comp);
    }

    /// <summary>
    /// Checks all eight fields in declaration order and stops at the first mismatch; PreviousState
    /// uses its own Equals, the flags plain bool equality.
    /// </summary>
    public bool Equals(CdtBoxOnStatePreconditions obj) {
      CdtBoxOnStatePreconditions stateMachine1 = this;
      if (stateMachine1 != null) {
        if (obj != null) {
          CdtState previousState = stateMachine1.previousStateValue;
          CdtState other = obj.previousStateValue;
          if (!previousState.Equals(other))
            return false;
          bool mine = stateMachine1.gwConnectedFlag;
          bool flag = obj.gwConnectedFlag;
          if (mine != flag)
            return false;
          mine = stateMachine1.gwMicFlag;
          flag = obj.gwMicFlag;
          if (mine != flag)
            return false;
          mine = stateMachine1.hasFarEndFlag;
          flag = obj.hasFarEndFlag;
          if (mine != flag)
            return false;
          mine = stateMachine1.peerConnectedFlag;
          flag = obj.peerConnectedFlag;
          if (mine != flag)
            return false;
          mine = stateMachine1.peerMicFlag;
          flag = obj.peerMicFlag;
          if (mine != flag)
            return false;
          mine = stateMachine1.selfConnectedFlag;
          flag = obj.selfConnectedFlag;
          if (mine != flag)
            return false;
          mine = stateMachine1.selfMicFlag;
          flag = obj.selfMicFlag;
          return mine == flag;
        }
        else
          return false;
      }
      else return obj == null;
    }

    public sealed override bool Equals(object obj) {
      return obj is CdtBoxOnStatePreconditions stateMachine1 
        && this.Equals(stateMachine1);
    }
  }

  /// <summary>
  /// Holds only the static rule table and carries no instance state.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.ObjectType)]
  public class CdtStateMachineFive {
    /// <summary>
    /// Walks the flags as a decision tree, testing GwConnected, then GwMic, then HasFarEnd, then
    /// the self and peer flags, and returns the first rule it reaches. PreviousState is not read,
    /// so the result depends only on the seven flags. Branches with no return fall through to a
    /// later shared check: the far-end branches without GwMic meet at one SelfMic test, and every
    /// combination with HasFarEnd false ends at the two Offline rules.
    /// </summary>
    public static CdtStateChange GetState(CdtBoxOnStatePreconditions state) {
      // Every rule shares the same Cr action, None for all three parts, and an empty ring action
      // list; only the next state, the transition actions, the group id, the rule id and the click
      // mode vary.
      CdtStateChange Change(CdtState next, CdtTransitionAction[] actions, 
        int groupId, int ruleId, ClickHandlerMode mode) {
        return new CdtStateChange(next, actions, 
          new CrAction(Cr.None, CrEvent.None, CrUcid.None), 
          Array.Empty<RingAction>(), groupId, ruleId, mode);
      }

      if (state.gwConnectedFlag) {
        if (state.gwMicFlag) {
          // With GwMic set, only a far end gives a result here; HasFarEnd false skips to the
          // Offline rules at the end.
          if (state.hasFarEndFlag) {
            // A connected self picks UBusy (rule 5) or AllBusy (rule 2) by SelfMic; otherwise a
            // connected peer gives UBusy under group 0 (rule 9), and with neither connected the
            // result is URing (rule 10) with clicks disabled.
            if (state.selfConnectedFlag) {
              if (!state.selfMicFlag)
                return Change(CdtState.UBusy, 
                  Array.Empty<CdtTransitionAction>(), 5, 5, 
                  ClickHandlerMode.Standard);
              else
                return Change(CdtState.AllBusy, 
                  Array.Empty<CdtTransitionAction>(), 5, 2, 
                  ClickHandlerMode.Standard);
            }
            else if (state.peerConnectedFlag)
              return Change(CdtState.UBusy, 
                Array.Empty<CdtTransitionAction>(), 0, 9, 
                ClickHandlerMode.Standard);
            else
              return Change(CdtState.URing, 
                Array.Empty<CdtTransitionAction>(), 5, 10, 
                ClickHandlerMode.Disabled);
          }
        }
        else if (state.hasFarEndFlag) {
          // GwConnected without GwMic but with a far end: the peer and self flags decide, and this
          // is the only branch that reads PeerMic.
          if (state.peerConnectedFlag) {
            // Same change as rule 9 in the GwMic branch: UBusy in group 0 whenever the peer is
            // connected but self is not.
            if (!state.selfConnectedFlag)
              return Change(CdtState.UBusy, 
                Array.Empty<CdtTransitionAction>(), 0, 9, 
                ClickHandlerMode.Standard);
            // With peer and self both connected, a peer mic gives UBusy (rule 6) or AllBusy (rule
            // 3) by SelfMic; without it, control drops to the SelfMic test at the end of this
            // branch.
            if (state.peerMicFlag) {
              if (!state.selfMicFlag)
                return Change(CdtState.UBusy, 
                  Array.Empty<CdtTransitionAction>(), 5, 6, 
                  ClickHandlerMode.Standard);
              else
                return Change(CdtState.AllBusy, 
                  Array.Empty<CdtTransitionAction>(), 5, 3, 
                  ClickHandlerMode.Standard);
            }
          }
          else {
            // With no peer connection, self not connected gives URing (rule 10), the same change
            // as in the GwMic branch, and self connected with a peer mic gives Invalid (rule 15).
            if (!state.selfConnectedFlag)
              return Change(CdtState.URing, 
                Array.Empty<CdtTransitionAction>(), 5, 10, 
                ClickHandlerMode.Disabled);
            if (state.peerMicFlag)
              return Change(CdtState.Invalid, 
                Array.Empty<CdtTransitionAction>(), 5, 15, 
                ClickHandlerMode.Disabled);
          }
          // Shared tail for a connected self with no peer mic, whether or not the peer is
          // connected. Example: GwConnected true, GwMic false, HasFarEnd true, PeerConnected
          // false, SelfConnected true, PeerMic false, SelfMic true passes both checks above and
          // returns IBusy, rule 4.
          if (!state.selfMicFlag)
            return Change(CdtState.Active, 
              Array.Empty<CdtTransitionAction>(), 5, 7, 
              ClickHandlerMode.Standard);
          else
            return Change(CdtState.IBusy, 
              Array.Empty<CdtTransitionAction>(), 5, 4, 
              ClickHandlerMode.Standard);
        }
      }
      else if (state.hasFarEndFlag) {
        // Not GwConnected but a far end exists: a connected self wins over a connected peer and is
        // the only case here that carries AutoDrop (rule 8); with neither connected the result is
        // Idle in group 0 (rule 12), the only rule in this branch that keeps clicks in Standard
        // mode.
        if (state.selfConnectedFlag)
          return Change(CdtState.Initiated, 
            new CdtTransitionAction[] { CdtTransitionAction.AutoDrop }, 5, 8, 
            ClickHandlerMode.Disabled);
        else if (state.peerConnectedFlag)
          return Change(CdtState.PeerInitiated, 
            Array.Empty<CdtTransitionAction>(), 5, 11, 
            ClickHandlerMode.Disabled);
        else
          return Change(CdtState.Idle, 
            Array.Empty<CdtTransitionAction>(), 0, 12, 
            ClickHandlerMode.Standard);
      }

      // Reached by every combination with HasFarEnd false, whatever the Gw flags: both rules go to
      // Offline with clicks disabled, a connected self adds AutoDrop (rule 13), and otherwise rule
      // 14 uses group 0.
      if (state.selfConnectedFlag)
        return Change(CdtState.Offline, 
          new CdtTransitionAction[] { CdtTransitionAction.AutoDrop }, 5, 13, 
          ClickHandlerMode.Disabled);
      else
        return Change(CdtState.Offline, 
          Array.Empty<CdtTransitionAction>(), 0, 14, 
          ClickHandlerMode.Disabled);
    }
  }
}
