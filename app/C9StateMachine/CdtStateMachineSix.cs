/*
 * Maps a snapshot of call flags to the next state of a call state machine.
 * CdtOwnerlessStatePreconditions holds a previous state and eight booleans. Its equality, ordering
 * and hashing all delegate to the static helpers in PreconditionComparers, which walk the fields
 * in a fixed order. CdtStateMachineSix.GetState reads only the eight flags, runs them through a
 * nested decision tree, and returns a CdtStateChange. Every result comes from one shared factory,
 * with named helpers for outcomes reached from several branches. The two halves share no mutable
 * state: a caller builds a preconditions value with the constructor and passes it to GetState.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Core;


namespace C9StateMachine
{
  /// <summary>
  /// Value snapshot fed to GetState, with structural equality, ordering and hashing over all nine
  /// fields. Within this code only the constructor assigns the fields, so an instance keeps the
  /// values it was built with.
  /// </summary>
  [Serializable]
  public sealed class CdtOwnerlessStatePreconditions : IEquatable<CdtOwnerlessStatePreconditions>, IComparable, IComparable<CdtOwnerlessStatePreconditions>, IStructuralEquatable, IStructuralComparable
  {
    /// <summary>
    /// Stores each argument as given, with no validation. Any flag combination is accepted,
    /// including ones that GetState maps to CdtState.Invalid.
    /// </summary>
    public CdtOwnerlessStatePreconditions(C9StateMachine.CdtState previousState, bool gwMicOn, bool hasFarEnd, bool inConf, bool meConfHold, bool peerConfHold, bool peerMicOn, bool selfHold, bool selfMicOn)
    {
      this.PreviousStateValue = previousState;
      this.GwMicOnFlag = gwMicOn;
      this.HasFarEndFlag = hasFarEnd;
      this.InConfFlag = inConf;
      this.MeConfHoldFlag = meConfHold;
      this.PeerConfHoldFlag = peerConfHold;
      this.PeerMicOnFlag = peerMicOn;
      this.SelfHoldFlag = selfHold;
      this.SelfMicOnFlag = selfMicOn;
    }
    /// <summary>
    /// Takes part in equality, ordering and hashing, but GetState never reads it. Two snapshots
    /// that differ only here therefore map to the same change while still comparing unequal.
    /// </summary>
    internal C9StateMachine.CdtState PreviousStateValue;
    public C9StateMachine.CdtState PreviousState
    {
      [System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return this.PreviousStateValue;
      }
    }
    /// <summary>
    /// Formats the whole record through the F# printf "%+A" structural format, so the text lists
    /// field names with their values.
    /// </summary>
    public override string ToString()
    {
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<CdtOwnerlessStatePreconditions, string>>(new PrintfFormat<FSharpFunc<CdtOwnerlessStatePreconditions, string>, Unit, string, string, CdtOwnerlessStatePreconditions>("%+A")).Invoke(this);
    }
    /// <summary>
    /// Each flag below pairs an internal field with a read-only public property. GetState and the
    /// comparers read the internal field directly.
    /// </summary>
    internal bool GwMicOnFlag;
    public bool GwMicOn
    {
      [System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return this.GwMicOnFlag;
      }
    }
    internal bool HasFarEndFlag;
    public bool HasFarEnd
    {
      [System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return this.HasFarEndFlag;
      }
    }
    internal bool InConfFlag;
    public bool InConf
    {
      [System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return this.InConfFlag;
      }
    }
    internal bool MeConfHoldFlag;
    public bool MeConfHold
    {
      [System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return this.MeConfHoldFlag;
      }
    }
    internal bool PeerConfHoldFlag;
    public bool PeerConfHold
    {
      [System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return this.PeerConfHoldFlag;
      }
    }
    internal bool PeerMicOnFlag;
    public bool PeerMicOn
    {
      [System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return this.PeerMicOnFlag;
      }
    }
    internal bool SelfHoldFlag;
    public bool SelfHold
    {
      [System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return this.SelfHoldFlag;
      }
    }
    internal bool SelfMicOnFlag;
    public bool SelfMicOn
    {
      [System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return this.SelfMicOnFlag;
      }
    }

    /// <summary>
    /// A null argument sorts before any instance, giving 1. Otherwise ordering is PreviousState
    /// first (via the generic comparer), then GwMicOn, HasFarEnd and InConf, then the five tail
    /// flags, with false before true.
    /// </summary>
    public int CompareTo(CdtOwnerlessStatePreconditions obj) => this == null ? obj == null ? 0 : -1 : obj == null ? 1 : PreconditionComparison.PreconditionComparers.CompareFromPreviousState(this, obj, null);
    /// <summary>
    /// An argument of another type throws InvalidCastException at the cast. A null argument casts
    /// to null and reaches the null branch, returning 1.
    /// </summary>
    public int CompareTo(object obj) => CompareTo((CdtOwnerlessStatePreconditions)obj);
    /// <summary>
    /// Same field order as the typed CompareTo, but PreviousState is compared through the supplied
    /// comparer. The booleans are still compared as plain integers.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      CdtOwnerlessStatePreconditions other = (CdtOwnerlessStatePreconditions)obj;
      return this == null ? obj == null ? 0 : -1 : (CdtOwnerlessStatePreconditions)obj == null ? 1 : PreconditionComparison.PreconditionComparers.CompareWithComparer(comp, this, other, null);
    }
    /// <summary>
    /// Mixes all nine fields into one int. PreviousState is hashed through the given comparer, so
    /// equal values under that comparer hash alike.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) => this == null ? 0 : PreconditionComparison.PreconditionComparers.ComputeHash(comp, this, null);
    /// <summary>
    /// Uses the F# generic equality comparer, so the default hash matches the default Equals on the
    /// same fields.
    /// </summary>
    public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    public bool Equals(CdtOwnerlessStatePreconditions obj, IEqualityComparer comp) => this == null ? obj == null : obj != null && PreconditionComparison.PreconditionComparers.EqualsWithComparer(this, obj, comp, null);
    /// <summary>
    /// A null argument or one of another type fails the pattern and yields false without calling
    /// the typed overload.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp) => obj is CdtOwnerlessStatePreconditions obj2 && Equals(obj2, comp);
    /// <summary>
    /// A null argument yields false inside EqualsFields. PreviousState uses its own Equals, and the
    /// flags use ==.
    /// </summary>
    public bool Equals(CdtOwnerlessStatePreconditions obj) => this == null ? obj == null : PreconditionComparison.PreconditionComparers.EqualsFields(this, obj, null);
    public sealed override bool Equals(object obj) => (obj is CdtOwnerlessStatePreconditions) && Equals((CdtOwnerlessStatePreconditions)obj);
  }

  /// <summary>
  /// Stateless transition table for one state machine: every member is static, and the class holds
  /// no fields.
  /// </summary>
  [Serializable]
  public class CdtStateMachineSix
  {
    /// <summary>
    /// Picks the next state by testing flags in a fixed nesting: HasFarEnd, then InConf, then the
    /// hold flags, then the mic flags. Order matters because a flag tested early decides the result
    /// whatever later flags hold. A null argument throws on the first flag read. The two ints in
    /// each result pass through unchanged. Every returned change has an empty ring-action list and
    /// a CrAction of all None values.
    /// </summary>
    public static CdtStateChange GetState(CdtOwnerlessStatePreconditions state)
    {
      if (state.HasFarEndFlag)
      {
        // Far end present and in a conference. MeConfHold is tested before PeerConfHold, so when
        // both are set the branch below decides.
        if (state.InConfFlag)
        {
          if (state.MeConfHoldFlag)
          {
            if (state.PeerConfHoldFlag)
            {
              // Both conference holds and the peer mic on. With SelfMicOn true and SelfHold false,
              // the result is IConferenceHold with AutoDropConfHold and ints 6, 6, whatever
              // GwMicOn is. Any other self combination is Invalid.
              if (state.PeerMicOnFlag)
              {
                if (state.SelfHoldFlag || !state.SelfMicOnFlag)
                {
                  return Invalid();
                }
                return Change(CdtState.IConferenceHold, new CdtTransitionAction[] { CdtTransitionAction.AutoDropConfHold }, 6, 6, ClickHandlerMode.Standard);
              }
              // Both conference holds, peer mic off. Any open gateway or self mic is Invalid;
              // otherwise the result is the disabled Idle, with SelfHold ignored.
              if (state.GwMicOnFlag || state.SelfMicOnFlag)
              {
                return Invalid();
              }
              return IdleDisabled();
            }
            if (state.SelfHoldFlag)
            {
              if (state.GwMicOnFlag || state.PeerMicOnFlag || state.SelfMicOnFlag)
              {
                return Invalid();
              }
              return IdleDisabled();
            }
            // Only this side holds the conference and is not on self hold. SelfMicOn alone gives
            // IConferenceHold with CanConfHold (6, 5). Because it is tested first, GwMicOn and
            // PeerMicOn no longer matter.
            if (state.SelfMicOnFlag)
            {
              return Change(CdtState.IConferenceHold, new CdtTransitionAction[] { CdtTransitionAction.CanConfHold }, 6, 5, ClickHandlerMode.Standard);
            }
            if (state.GwMicOnFlag || state.PeerMicOnFlag)
            {
              return Invalid();
            }
            return IdleDisabled();
          }
          // Only the peer holds the conference.
          if (state.PeerConfHoldFlag)
          {
            if (state.PeerMicOnFlag)
            {
              if (state.SelfHoldFlag)
              {
                if (!state.SelfMicOnFlag)
                {
                  return Invalid();
                }
                return OnHold();
              }
              // Peer mic on, no self hold. Self mic off gives UConferenceHold with no actions (6,
              // 12). Self mic on gives AllBusy with CanHold (6, 3). GwMicOn is not consulted on
              // either path.
              if (!state.SelfMicOnFlag)
              {
                return Change(CdtState.UConferenceHold, Array.Empty<CdtTransitionAction>(), 6, 12, ClickHandlerMode.Standard);
              }
              return Change(CdtState.AllBusy, new CdtTransitionAction[] { CdtTransitionAction.CanHold }, 6, 3, ClickHandlerMode.Standard);
            }
            // Self hold with peer mic off. SelfMicOn gives IHold even if GwMicOn is set. Otherwise
            // an open gateway mic is Invalid, and no mic at all is the disabled Idle.
            if (state.SelfHoldFlag)
            {
              if (state.SelfMicOnFlag)
              {
                return OnHold();
              }
              if (!state.GwMicOnFlag)
              {
                return IdleDisabled();
              }
              return Invalid();
            }
            if (state.GwMicOnFlag || state.SelfMicOnFlag)
            {
              return Invalid();
            }
            return IdleDisabled();
          }
          // Conference with neither conference hold. Self hold plus self mic is IHold. Self hold
          // with any other open mic is Invalid.
          if (state.SelfHoldFlag)
          {
            if (state.SelfMicOnFlag)
            {
              return OnHold();
            }
            if (state.GwMicOnFlag || state.PeerMicOnFlag)
            {
              return Invalid();
            }
            return IdleDisabled();
          }
          // No holds and self mic off. PeerMicOn is tested before GwMicOn, so with both on the
          // result is UBusy with ints 6, 8, not 6, 9.
          if (!state.SelfMicOnFlag)
          {
            if (state.PeerMicOnFlag)
            {
              return Change(CdtState.UBusy, Array.Empty<CdtTransitionAction>(), 6, 8, ClickHandlerMode.Standard);
            }
            if (!state.GwMicOnFlag)
            {
              return IdleDisabled();
            }
            return Change(CdtState.UBusy, Array.Empty<CdtTransitionAction>(), 6, 9, ClickHandlerMode.Standard);
          }
          // No holds, self mic on: AllBusy carrying both CanHold and CanConfHold, with ints 6, 2.
          return Change(CdtState.AllBusy, new CdtTransitionAction[] { CdtTransitionAction.CanHold, CdtTransitionAction.CanConfHold }, 6, 2, ClickHandlerMode.Standard);
        }
        // Far end but no conference. SelfMicOn is tested before any hold flag, so it yields
        // Initiated with AutoDrop and a disabled click mode even when MeConfHold is set.
        if (state.SelfMicOnFlag)
        {
          return Change(CdtState.Initiated, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop }, 6, 18, ClickHandlerMode.Disabled);
        }
        if (state.MeConfHoldFlag)
        {
          return Invalid();
        }
        // PeerMicOn outranks GwMicOn here: with both on, the result is PeerInitiated (19), not
        // URing (20).
        if (state.PeerMicOnFlag)
        {
          return Change(CdtState.PeerInitiated, Array.Empty<CdtTransitionAction>(), 6, 19, ClickHandlerMode.Disabled);
        }
        if (state.GwMicOnFlag)
        {
          return Change(CdtState.URing, Array.Empty<CdtTransitionAction>(), 6, 20, ClickHandlerMode.Disabled);
        }
        if (state.PeerConfHoldFlag || state.SelfHoldFlag)
        {
          return Invalid();
        }
        // Only HasFarEnd set gives Idle with first int 0 and Standard mode. This differs from the
        // IdleDisabled helper, which gives 6, 14 and Disabled.
        return Change(CdtState.Idle, Array.Empty<CdtTransitionAction>(), 0, 22, ClickHandlerMode.Standard);
      }
      // No far end. An open gateway mic is Invalid whatever else is set.
      if (state.GwMicOnFlag)
      {
        return Invalid();
      }
      // In a conference with no far end, the result is always Offline, and the hold and peer flags
      // are ignored. SelfMicOn only adds AutoDrop and switches the second int from 16 to 15.
      if (state.InConfFlag)
      {
        if (!state.SelfMicOnFlag)
        {
          return Change(CdtState.Offline, Array.Empty<CdtTransitionAction>(), 6, 16, ClickHandlerMode.Disabled);
        }
        return Change(CdtState.Offline, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop }, 6, 15, ClickHandlerMode.Disabled);
      }
      // No far end and no conference: any remaining flag is Invalid. Only the all-false input
      // (PreviousState aside) reaches Offline with ints 0, 23.
      if (state.MeConfHoldFlag || state.PeerConfHoldFlag || state.PeerMicOnFlag || state.SelfHoldFlag || state.SelfMicOnFlag)
      {
        return Invalid();
      }
      return Change(CdtState.Offline, Array.Empty<CdtTransitionAction>(), 0, 23, ClickHandlerMode.Disabled);
    }

    /// <summary>
    /// Shared self-hold result: IHold with CanHold and ints 6, 11, reached from three branches of
    /// GetState.
    /// </summary>
    private static CdtStateChange OnHold()
    {
      return Change(CdtState.IHold, new CdtTransitionAction[] { CdtTransitionAction.CanHold }, 6, 11, ClickHandlerMode.Standard);
    }

    /// <summary>
    /// Shared disabled Idle with ints 6, 14. Unlike the far-end-only Idle, it uses
    /// ClickHandlerMode.Disabled.
    /// </summary>
    private static CdtStateChange IdleDisabled()
    {
      return Change(CdtState.Idle, Array.Empty<CdtTransitionAction>(), 6, 14, ClickHandlerMode.Disabled);
    }

    /// <summary>
    /// Shared rejection result for flag combinations that GetState treats as inconsistent, with
    /// ints 6, 24 and a disabled click mode.
    /// </summary>
    private static CdtStateChange Invalid()
    {
      return Change(CdtState.Invalid, Array.Empty<CdtTransitionAction>(), 6, 24, ClickHandlerMode.Disabled);
    }

    /// <summary>
    /// Every change built here carries Cr.None, CrEvent.None, CrUcid.None and no ring
    /// actions. The two ints and the mode are passed through unchanged.
    /// </summary>
    private static CdtStateChange Change(CdtState newState, CdtTransitionAction[] actions, int first, int second, ClickHandlerMode mode)
    {
      return new CdtStateChange(newState, actions, new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), first, second, mode);
    }
  }
}

namespace PreconditionComparison
{
  /// <summary>
  /// Field-by-field equality, ordering and hashing used by CdtOwnerlessStatePreconditions. Callers
  /// handle null for the this argument. The trailing Unit parameter is always passed null.
  /// </summary>
  internal static class PreconditionComparers
  {
    /// <summary>
    /// Compares the last five flags in order MeConfHold, PeerConfHold, PeerMicOn, SelfHold,
    /// SelfMicOn. It returns at the first difference, so SelfMicOn decides only when the other four
    /// match.
    /// </summary>
    internal static int CompareTailFlagsGeneric(C9StateMachine.CdtOwnerlessStatePreconditions @this, C9StateMachine.CdtOwnerlessStatePreconditions obj, Microsoft.FSharp.Core.Unit unitVar)
    {
      int num;
      bool hasFarEnd = @this.MeConfHoldFlag;
      bool hasFarEnd2 = obj.MeConfHoldFlag;
      // Booleans become 0 or 1 before comparing, so false sorts before true. For example, false
      // against true gives a negative result.
      num = (hasFarEnd ? 1 : 0).CompareTo(hasFarEnd2 ? 1 : 0);
      if (num < 0)
      {
        return num;
      }
      else if (num > 0)
      {
        return num;
      }
      else
      {
        hasFarEnd = @this.PeerConfHoldFlag;
        hasFarEnd2 = obj.PeerConfHoldFlag;
        int num2 = (hasFarEnd ? 1 : 0).CompareTo(hasFarEnd2 ? 1 : 0);
        if (num2 < 0)
        {
          return num2;
        }
        else if (num2 > 0)
        {
          return num2;
        }
        else
        {
          hasFarEnd = @this.PeerMicOnFlag;
          hasFarEnd2 = obj.PeerMicOnFlag;
          int num3 = (hasFarEnd ? 1 : 0).CompareTo(hasFarEnd2 ? 1 : 0);
          if (num3 < 0)
          {
            return num3;
          }
          else if (num3 > 0)
          {
            return num3;
          }
          else
          {
            hasFarEnd = @this.SelfHoldFlag;
            hasFarEnd2 = obj.SelfHoldFlag;
            int num4 = (hasFarEnd ? 1 : 0).CompareTo(hasFarEnd2 ? 1 : 0);
            if (num4 < 0)
            {
              return num4;
            }
            else if (num4 > 0)
            {
              return num4;
            }
            else
            {
              hasFarEnd = @this.SelfMicOnFlag;
              hasFarEnd2 = obj.SelfMicOnFlag;
              return (hasFarEnd ? 1 : 0).CompareTo(hasFarEnd2 ? 1 : 0);
            }
          }
        }
      }
    }
    /// <summary>
    /// Orders by PreviousState through the F# generic comparer, then GwMicOn, HasFarEnd and InConf,
    /// then hands ties to CompareTailFlagsGeneric. Example: equal states, one with GwMicOn true and
    /// one false, returns positive without looking at any later field.
    /// </summary>
    internal static int CompareFromPreviousState(C9StateMachine.CdtOwnerlessStatePreconditions @this, C9StateMachine.CdtOwnerlessStatePreconditions obj, Microsoft.FSharp.Core.Unit unitVar)
    {
      int num;
      System.Collections.IComparer genericComparer = LanguagePrimitives.GenericComparer;
      C9StateMachine.CdtState previousState = @this.PreviousStateValue;
      C9StateMachine.CdtState previousState2 = obj.PreviousStateValue;
      num = previousState.CompareTo(previousState2, genericComparer);
      if (num < 0)
      {
        return num;
      }
      else if (num > 0)
      {
        return num;
      }
      else
      {
        int num2;
        bool gwMicOn = @this.GwMicOnFlag;
        bool gwMicOn2 = obj.GwMicOnFlag;
        num2 = (gwMicOn ? 1 : 0).CompareTo(gwMicOn2 ? 1 : 0);
        if (num2 < 0)
        {
          return num2;
        }
        else if (num2 > 0)
        {
          return num2;
        }
        else
        {
          gwMicOn = @this.HasFarEndFlag;
          gwMicOn2 = obj.HasFarEndFlag;
          int num3 = (gwMicOn ? 1 : 0).CompareTo(gwMicOn2 ? 1 : 0);
          if (num3 < 0)
          {
            return num3;
          }
          else if (num3 > 0)
          {
            return num3;
          }
          else
          {
            gwMicOn = @this.InConfFlag;
            gwMicOn2 = obj.InConfFlag;
            int num4 = (gwMicOn ? 1 : 0).CompareTo(gwMicOn2 ? 1 : 0);
            if (num4 < 0)
            {
              return num4;
            }
            else
            {
              // Only num4 == 0 can reach here, since negatives returned above, so ties pass on to
              // the tail flags.
              if (num4 <= 0)
              {
                return CompareTailFlagsGeneric(@this, obj, null);
              }
              return num4;
            }
          }
        }
      }
    }
    /// <summary>
    /// Same body and field order as CompareTailFlagsGeneric, used on the comparer-taking path.
    /// </summary>
    internal static int CompareTailFlags(C9StateMachine.CdtOwnerlessStatePreconditions @this, C9StateMachine.CdtOwnerlessStatePreconditions objTemp, Microsoft.FSharp.Core.Unit unitVar)
    {
      int num;
      bool hasFarEnd = @this.MeConfHoldFlag;
      bool hasFarEnd2 = objTemp.MeConfHoldFlag;
      num = (hasFarEnd ? 1 : 0).CompareTo(hasFarEnd2 ? 1 : 0);
      if (num < 0)
      {
        return num;
      }
      else if (num > 0)
      {
        return num;
      }
      else
      {
        hasFarEnd = @this.PeerConfHoldFlag;
        hasFarEnd2 = objTemp.PeerConfHoldFlag;
        int num2 = (hasFarEnd ? 1 : 0).CompareTo(hasFarEnd2 ? 1 : 0);
        if (num2 < 0)
        {
          return num2;
        }
        else if (num2 > 0)
        {
          return num2;
        }
        else
        {
          hasFarEnd = @this.PeerMicOnFlag;
          hasFarEnd2 = objTemp.PeerMicOnFlag;
          int num3 = (hasFarEnd ? 1 : 0).CompareTo(hasFarEnd2 ? 1 : 0);
          if (num3 < 0)
          {
            return num3;
          }
          else if (num3 > 0)
          {
            return num3;
          }
          else
          {
            hasFarEnd = @this.SelfHoldFlag;
            hasFarEnd2 = objTemp.SelfHoldFlag;
            int num4 = (hasFarEnd ? 1 : 0).CompareTo(hasFarEnd2 ? 1 : 0);
            if (num4 < 0)
            {
              return num4;
            }
            else if (num4 > 0)
            {
              return num4;
            }
            else
            {
              hasFarEnd = @this.SelfMicOnFlag;
              hasFarEnd2 = objTemp.SelfMicOnFlag;
              return (hasFarEnd ? 1 : 0).CompareTo(hasFarEnd2 ? 1 : 0);
            }
          }
        }
      }
    }
    /// <summary>
    /// Same order as CompareFromPreviousState, except PreviousState is compared through the
    /// caller's comparer instead of the generic one.
    /// </summary>
    internal static int CompareWithComparer(System.Collections.IComparer comp, C9StateMachine.CdtOwnerlessStatePreconditions @this, C9StateMachine.CdtOwnerlessStatePreconditions objTemp, Microsoft.FSharp.Core.Unit unitVar)
    {
      int num;
      C9StateMachine.CdtState previousState = @this.PreviousStateValue;
      C9StateMachine.CdtState previousState2 = objTemp.PreviousStateValue;
      num = previousState.CompareTo(previousState2, comp);
      if (num < 0)
      {
        return num;
      }
      else if (num > 0)
      {
        return num;
      }
      else
      {
        int num2;
        bool gwMicOn = @this.GwMicOnFlag;
        bool gwMicOn2 = objTemp.GwMicOnFlag;
        num2 = (gwMicOn ? 1 : 0).CompareTo(gwMicOn2 ? 1 : 0);
        if (num2 < 0)
        {
          return num2;
        }
        else if (num2 > 0)
        {
          return num2;
        }
        else
        {
          gwMicOn = @this.HasFarEndFlag;
          gwMicOn2 = objTemp.HasFarEndFlag;
          int num3 = (gwMicOn ? 1 : 0).CompareTo(gwMicOn2 ? 1 : 0);
          if (num3 < 0)
          {
            return num3;
          }
          else if (num3 > 0)
          {
            return num3;
          }
          else
          {
            gwMicOn = @this.InConfFlag;
            gwMicOn2 = objTemp.InConfFlag;
            int num4 = (gwMicOn ? 1 : 0).CompareTo(gwMicOn2 ? 1 : 0);
            if (num4 < 0)
            {
              return num4;
            }
            else
            {
              if (num4 <= 0)
              {
                return CompareTailFlags(@this, objTemp, null);
              }
              return num4;
            }
          }
        }
      }
    }
    /// <summary>
    /// Folds the fields in the reverse of the comparison order, from SelfMicOn to PreviousState.
    /// Each step adds the constant, the field value (0 or 1 for flags) and the prior hash shifted
    /// left 6 plus shifted right 2.
    /// </summary>
    internal static int ComputeHash(System.Collections.IEqualityComparer comp, C9StateMachine.CdtOwnerlessStatePreconditions @this, Microsoft.FSharp.Core.Unit unitVar)
    {
      int num = 0;
      // Worked first step with SelfMicOn true: num is 0, so both shifts are 0, giving -1640531527
      // + 1 = -1640531526. In C#'s default unchecked context, later steps wrap on overflow instead
      // of throwing, and >> on int keeps the sign.
      num = -1640531527 + ((@this.SelfMicOnFlag ? 1 : 0) + ((num << 6) + (num >> 2)));
      num = -1640531527 + ((@this.SelfHoldFlag ? 1 : 0) + ((num << 6) + (num >> 2)));
      num = -1640531527 + ((@this.PeerMicOnFlag ? 1 : 0) + ((num << 6) + (num >> 2)));
      num = -1640531527 + ((@this.PeerConfHoldFlag ? 1 : 0) + ((num << 6) + (num >> 2)));
      num = -1640531527 + ((@this.MeConfHoldFlag ? 1 : 0) + ((num << 6) + (num >> 2)));
      num = -1640531527 + ((@this.InConfFlag ? 1 : 0) + ((num << 6) + (num >> 2)));
      num = -1640531527 + ((@this.HasFarEndFlag ? 1 : 0) + ((num << 6) + (num >> 2)));
      num = -1640531527 + ((@this.GwMicOnFlag ? 1 : 0) + ((num << 6) + (num >> 2)));
      // PreviousState goes last and is hashed through the supplied comparer, matching
      // EqualsWithComparer.
      return -1640531527 + (@this.PreviousStateValue.GetHashCode(comp) + ((num << 6) + (num >> 2)));
    }
    /// <summary>
    /// Compares PreviousState through the comparer, then the eight flags with ==. &amp;&amp; stops
    /// at the first mismatch. Neither argument is null-checked here, so callers must guard.
    /// </summary>
    internal static bool EqualsWithComparer(C9StateMachine.CdtOwnerlessStatePreconditions @this, C9StateMachine.CdtOwnerlessStatePreconditions obj, System.Collections.IEqualityComparer comp, Microsoft.FSharp.Core.Unit unitVar)
    {
      C9StateMachine.CdtState previousState = @this.PreviousStateValue;
      C9StateMachine.CdtState previousState2 = obj.PreviousStateValue;
      return previousState.Equals(previousState2, comp) && (@this.GwMicOnFlag == obj.GwMicOnFlag && (@this.HasFarEndFlag == obj.HasFarEndFlag && (@this.InConfFlag == obj.InConfFlag && (@this.MeConfHoldFlag == obj.MeConfHoldFlag && (@this.PeerConfHoldFlag == obj.PeerConfHoldFlag && (@this.PeerMicOnFlag == obj.PeerMicOnFlag && (@this.SelfHoldFlag == obj.SelfHoldFlag && (@this.SelfMicOnFlag == obj.SelfMicOnFlag))))))));
    }
    /// <summary>
    /// Null obj gives false before any field is read. Otherwise all nine fields must match, with
    /// PreviousState using its own Equals.
    /// </summary>
    internal static bool EqualsFields(C9StateMachine.CdtOwnerlessStatePreconditions @this, C9StateMachine.CdtOwnerlessStatePreconditions obj, Microsoft.FSharp.Core.Unit unitVar) => obj != null && (@this.PreviousStateValue.Equals(obj.PreviousStateValue) && (@this.GwMicOnFlag == obj.GwMicOnFlag && (@this.HasFarEndFlag == obj.HasFarEndFlag && (@this.InConfFlag == obj.InConfFlag && (@this.MeConfHoldFlag == obj.MeConfHoldFlag && (@this.PeerConfHoldFlag == obj.PeerConfHoldFlag && (@this.PeerMicOnFlag == obj.PeerMicOnFlag && (@this.SelfHoldFlag == obj.SelfHoldFlag && (@this.SelfMicOnFlag == obj.SelfMicOnFlag)))))))));
  }
}
