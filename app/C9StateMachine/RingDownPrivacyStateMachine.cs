/*
 * Maps four flags about two call parties (each one's active and private status) to a display
 * decision: whether to show a lock and whether a button may be clicked.
 * RingDownPrivacyPreconditions carries the input flags and RingDownPrivacyChange carries the
 * result; both are immutable records with value equality, ordering and hashing built on
 * FSharp.Core helpers. A caller builds a preconditions record and passes it to
 * RingDownPrivacyStateMachine.GetPrivacy, which walks a fixed decision tree and returns a new
 * change record. No state is kept between calls, so calls need no particular order.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;


namespace C9StateMachine{
  /// <summary>
  /// Input record for GetPrivacy. Two instances are equal exactly when all four flags match, and
  /// they sort field by field in declaration order.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class RingDownPrivacyPreconditions : IEquatable<RingDownPrivacyPreconditions>, IComparable<RingDownPrivacyPreconditions>, IComparable, IStructuralEquatable, IStructuralComparable{
    /// <summary>
    /// The backing fields are internal, so code in the same assembly could write them, but here
    /// they are set only by the constructor.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool selfActive;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool peerActive;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool selfPrivate;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool peerPrivate;

    /// <summary>
    /// The number in each CompilationMapping attribute is the field's position, and that position
    /// matches the order CompareTo uses (selfActive, peerActive, selfPrivate, peerPrivate).
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public bool SelfActive{
      [DebuggerNonUserCode]
      get{
        return selfActive;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public bool PeerActive{
      [DebuggerNonUserCode]
      get{
        return peerActive;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public bool SelfPrivate{
      [DebuggerNonUserCode]
      get{
        return selfPrivate;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public bool PeerPrivate{
      [DebuggerNonUserCode]
      get{
        return peerPrivate;
      }
    }

    /// <summary>
    /// DynamicDependency keeps every field and property of this type from being trimmed, so
    /// reflection-based formatting such as ToString still finds them.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(RingDownPrivacyPreconditions))]
    public RingDownPrivacyPreconditions(bool selfActive, bool peerActive, bool selfPrivate, bool peerPrivate){
      this.selfActive = selfActive;
      this.peerActive = peerActive;
      this.selfPrivate = selfPrivate;
      this.peerPrivate = peerPrivate;
    }

    /// <summary>
    /// The "%+A" format from FSharp.Core prints the record structurally, listing each field with
    /// its value.
    /// </summary>
    public override string ToString(){
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<RingDownPrivacyPreconditions, string>>(new PrintfFormat<FSharpFunc<RingDownPrivacyPreconditions, string>, Unit, string, string, RingDownPrivacyPreconditions>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Compares lexicographically: the first field that differs decides, and false counts as 0,
    /// which sorts before true at 1. For example, (false, true, true, true) against (true, false,
    /// false, false) returns -1 from selfActive alone.
    /// </summary>
    public int CompareTo(RingDownPrivacyPreconditions obj){
      if (this != null){
        if (obj != null){

          var lhsValue = selfActive;

          var rhsValue = obj.selfActive? 1 : 0;

          // GenericComparer is applied to the 0/1 ints, and its result is clamped to -1, 0 or 1 so
          // that callers always get a normalized sign.
          int num = ((LanguagePrimitives.GenericComparer.Compare(lhsValue?1 : 0, rhsValue) < 0)? (-1) : ((LanguagePrimitives.GenericComparer.Compare(lhsValue?1 : 0, rhsValue) > 0)? 1 : 0));

          if (0 != num){
            return num;
          }

          var lhsValue2 = peerActive;

          var rhsValue2 = obj.peerActive? 1 : 0;

          int num2 = ((LanguagePrimitives.GenericComparer.Compare(lhsValue2?1 : 0, rhsValue2) < 0)? (-1) : ((LanguagePrimitives.GenericComparer.Compare(lhsValue2?1 : 0, rhsValue2) > 0)? 1 : 0));

          if (0 != num2){
            return num2;
          }

          var lhsValue3 = selfPrivate;

          var rhsValue3 = obj.selfPrivate? 1 : 0;

          int num3 = ((LanguagePrimitives.GenericComparer.Compare(lhsValue3?1 : 0, rhsValue3) < 0)? (-1) : ((LanguagePrimitives.GenericComparer.Compare(lhsValue3?1 : 0, rhsValue3) > 0)? 1 : 0));

          if (0 != num3){
            return num3;
          }

          var lhsValue4 = peerPrivate;

          var rhsValue4 = obj.peerPrivate? 1 : 0;

          int num4 = ((LanguagePrimitives.GenericComparer.Compare(lhsValue4?1 : 0, rhsValue4) < 0)? (-1) : ((LanguagePrimitives.GenericComparer.Compare(lhsValue4?1 : 0, rhsValue4) > 0)? 1 : 0));

          if (0 != num4){
            return num4;
          }

          return 0;
        }

        // A non-null instance compared with null sorts after it.
        return 1;
      }

      if (obj != null){
        return -1;
      }

      return 0;
    }

    /// <summary>
    /// The cast throws InvalidCastException for an object of another type, while null casts cleanly
    /// and reaches the null branch, which returns 1.
    /// </summary>
    public int CompareTo(object obj){
      return CompareTo((RingDownPrivacyPreconditions)obj);
    }

    /// <summary>
    /// Same ordering as the typed CompareTo, with the same casting behaviour. The ordering comes
    /// entirely from the hard-coded field comparisons.
    /// </summary>
    public int CompareTo(object obj, IComparer comp){
      RingDownPrivacyPreconditions obj2 = (RingDownPrivacyPreconditions)obj;
      if (this != null){
        if ((RingDownPrivacyPreconditions)obj != null){

          var lhsValue = selfActive;

          var rhsValue = obj2.selfActive? 1 : 0;

          int num = ((LanguagePrimitives.GenericComparer.Compare(lhsValue?1 : 0, rhsValue) < 0)? (-1) : ((LanguagePrimitives.GenericComparer.Compare(lhsValue?1 : 0, rhsValue) > 0)? 1 : 0));

          if (0 != num){
            return num;
          }

          var lhsValue2 = peerActive;

          var rhsValue2 = obj2.peerActive? 1 : 0;

          int num2 = ((LanguagePrimitives.GenericComparer.Compare(lhsValue2?1 : 0, rhsValue2) < 0)? (-1) : ((LanguagePrimitives.GenericComparer.Compare(lhsValue2?1 : 0, rhsValue2) > 0)? 1 : 0));

          if (0 != num2){
            return num2;
          }

          var lhsValue3 = selfPrivate;

          var rhsValue3 = obj2.selfPrivate? 1 : 0;

          int num3 = ((LanguagePrimitives.GenericComparer.Compare(lhsValue3?1 : 0, rhsValue3) < 0)? (-1) : ((LanguagePrimitives.GenericComparer.Compare(lhsValue3?1 : 0, rhsValue3) > 0)? 1 : 0));

          if (0 != num3){
            return num3;
          }

          var lhsValue4 = peerPrivate;

          var rhsValue4 = obj2.peerPrivate? 1 : 0;

          int num4 = ((LanguagePrimitives.GenericComparer.Compare(lhsValue4?1 : 0, rhsValue4) < 0)? (-1) : ((LanguagePrimitives.GenericComparer.Compare(lhsValue4?1 : 0, rhsValue4) > 0)? 1 : 0));

          if (0 != num4){
            return num4;
          }

          return 0;
        }

        return 1;
      }

      if ((RingDownPrivacyPreconditions)obj != null){
        return -1;
      }

      return 0;
    }

    /// <summary>
    /// Folds the four flags into one int, starting from peerPrivate and ending with selfActive.
    /// Records that are equal under Equals always produce the same hash.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp){
      if (this != null){
        int hash = 0;

        // Each step mixes the previous hash by shifting it left 6 and right 2, then adds the flag
        // as 0 or 1 and the fixed constant; arithmetic wraps on overflow. From the starting hash
        // of 0, this first step yields the constant plus peerPrivate's bit.
        hash = -1640531527 + ((peerPrivate? 1 : 0) + ((hash << 6) + (hash >> 2)));

        hash = -1640531527 + ((selfPrivate? 1 : 0) + ((hash << 6) + (hash >> 2)));

        hash = -1640531527 + ((peerActive? 1 : 0) + ((hash << 6) + (hash >> 2)));

        hash = -1640531527 + ((selfActive? 1 : 0) + ((hash << 6) + (hash >> 2)));
        return hash;
      }

      return 0;
    }

    /// <summary>
    /// The parameterless overload delegates to the comparer overload with the default F# equality
    /// comparer, so both overloads give the same value.
    /// </summary>
    public override sealed int GetHashCode(){
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Checks the flags one by one in declaration order and stops at the first mismatch. A null
    /// argument compares unequal.
    /// </summary>
    public bool Equals(RingDownPrivacyPreconditions obj, IEqualityComparer comp){
      if (this != null){
        if (obj != null){
          if (selfActive == obj.selfActive){
            if (peerActive == obj.peerActive){
              if (selfPrivate == obj.selfPrivate){
                return peerPrivate == obj.peerPrivate;
              }

              return false;
            }

            return false;
          }

          return false;
        }

        return false;
      }

      // This branch returns true only when both sides are null.
      return obj == null;
    }

    /// <summary>
    /// Returns false for null or for an object of any other type; otherwise it defers to the typed
    /// overload.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp){

      var obj2 = obj as RingDownPrivacyPreconditions;

      if (obj2 != null){
        return Equals(obj2, comp);
      }

      return false;
    }

    public bool Equals(RingDownPrivacyPreconditions obj){
      if (this != null){
        if (obj != null){
          if (selfActive == obj.selfActive){
            if (peerActive == obj.peerActive){
              if (selfPrivate == obj.selfPrivate){
                return peerPrivate == obj.peerPrivate;
              }

              return false;
            }

            return false;
          }

          return false;
        }

        return false;
      }

      return obj == null;
    }

    /// <summary>
    /// Overriding Equals together with GetHashCode lets instances serve as dictionary keys and set
    /// members by value.
    /// </summary>
    public override sealed bool Equals(object obj){

      var obj2 = obj as RingDownPrivacyPreconditions;

      if (obj2 != null){
        return Equals(obj2);
      }

      return false;
    }
  }

  /// <summary>
  /// Output record of GetPrivacy: DisplayLock says whether to show a lock, and CanClickButton says
  /// whether the button is enabled. It compares, hashes and formats the same way as the
  /// preconditions record, over its two fields.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class RingDownPrivacyChange : IEquatable<RingDownPrivacyChange>, IComparable<RingDownPrivacyChange>, IComparable, IStructuralEquatable, IStructuralComparable{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool displayLock;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool canClickButton;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public bool DisplayLock{
      [DebuggerNonUserCode]
      get{
        return displayLock;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public bool CanClickButton{
      [DebuggerNonUserCode]
      get{
        return canClickButton;
      }
    }

    /// <summary>
    /// As in the preconditions record, this keeps the fields and properties from being trimmed, for
    /// reflection-based printing.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(RingDownPrivacyChange))]
    public RingDownPrivacyChange(bool displayLock, bool canClickButton){
      this.displayLock = displayLock;
      this.canClickButton = canClickButton;
    }

    public override string ToString(){
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<RingDownPrivacyChange, string>>(new PrintfFormat<FSharpFunc<RingDownPrivacyChange, string>, Unit, string, string, RingDownPrivacyChange>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders by displayLock first, then canClickButton, with false before true. For example,
    /// (false, true) against (true, false) returns -1.
    /// </summary>
    public int CompareTo(RingDownPrivacyChange obj){
      if (this != null){
        if (obj != null){

          var lhsValue = displayLock;

          var rhsValue = obj.displayLock? 1 : 0;

          int num = ((LanguagePrimitives.GenericComparer.Compare(lhsValue?1 : 0, rhsValue) < 0)? (-1) : ((LanguagePrimitives.GenericComparer.Compare(lhsValue?1 : 0, rhsValue) > 0)? 1 : 0));

          if (0 != num){
            return num;
          }

          var lhsValue2 = canClickButton;

          var rhsValue2 = obj.canClickButton? 1 : 0;

          int num2 = ((LanguagePrimitives.GenericComparer.Compare(lhsValue2?1 : 0, rhsValue2) < 0)? (-1) : ((LanguagePrimitives.GenericComparer.Compare(lhsValue2?1 : 0, rhsValue2) > 0)? 1 : 0));

          if (0 != num2){
            return num2;
          }

          return 0;
        }

        return 1;
      }

      if (obj != null){
        return -1;
      }

      return 0;
    }

    public int CompareTo(object obj){
      return CompareTo((RingDownPrivacyChange)obj);
    }

    public int CompareTo(object obj, IComparer comp){
      RingDownPrivacyChange obj2 = (RingDownPrivacyChange)obj;
      if (this != null){
        if ((RingDownPrivacyChange)obj != null){

          var lhsValue = displayLock;

          var rhsValue = obj2.displayLock? 1 : 0;

          int num = ((LanguagePrimitives.GenericComparer.Compare(lhsValue?1 : 0, rhsValue) < 0)? (-1) : ((LanguagePrimitives.GenericComparer.Compare(lhsValue?1 : 0, rhsValue) > 0)? 1 : 0));

          if (0 != num){
            return num;
          }

          var lhsValue2 = canClickButton;

          var rhsValue2 = obj2.canClickButton? 1 : 0;

          int num2 = ((LanguagePrimitives.GenericComparer.Compare(lhsValue2?1 : 0, rhsValue2) < 0)? (-1) : ((LanguagePrimitives.GenericComparer.Compare(lhsValue2?1 : 0, rhsValue2) > 0)? 1 : 0));

          if (0 != num2){
            return num2;
          }

          return 0;
        }

        return 1;
      }

      if ((RingDownPrivacyChange)obj != null){
        return -1;
      }

      return 0;
    }

    /// <summary>
    /// Mixes canClickButton first and displayLock last, using the same step as the preconditions
    /// hash.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp){
      if (this != null){
        int hash = 0;

        hash = -1640531527 + ((canClickButton? 1 : 0) + ((hash << 6) + (hash >> 2)));

        hash = -1640531527 + ((displayLock? 1 : 0) + ((hash << 6) + (hash >> 2)));
        return hash;
      }

      return 0;
    }

    public override sealed int GetHashCode(){
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Two changes are equal exactly when both flags match.
    /// </summary>
    public bool Equals(RingDownPrivacyChange obj, IEqualityComparer comp){
      if (this != null){
        if (obj != null){
          if (displayLock == obj.displayLock){
            return canClickButton == obj.canClickButton;
          }

          return false;
        }

        return false;
      }

      return obj == null;
    }

    public bool Equals(object obj, IEqualityComparer comp){

      var obj2 = obj as RingDownPrivacyChange;

      if (obj2 != null){
        return Equals(obj2, comp);
      }

      return false;
    }

    public bool Equals(RingDownPrivacyChange obj){
      if (this != null){
        if (obj != null){
          if (displayLock == obj.displayLock){
            return canClickButton == obj.canClickButton;
          }

          return false;
        }

        return false;
      }

      return obj == null;
    }

    /// <summary>
    /// Any non-RingDownPrivacyChange argument, including null, yields false.
    /// </summary>
    public override sealed bool Equals(object obj){

      var obj2 = obj as RingDownPrivacyChange;

      if (obj2 != null){
        return Equals(obj2);
      }

      return false;
    }
  }

  /// <summary>
  /// Holds only the static decision method and has no instance state, so the same input always
  /// gives an equal result.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.ObjectType)]
  public class RingDownPrivacyStateMachine{

    /// <summary>
    /// Returns a fresh change record on every call. CanClickButton is false in one case only: self
    /// inactive while the peer is active and private. When self is active and the peer is not, the
    /// peer's privacy flag is ignored, and when self is inactive, selfPrivate is ignored. A null
    /// state throws NullReferenceException on the first property read.
    /// </summary>
    public static RingDownPrivacyChange GetPrivacy(RingDownPrivacyPreconditions state){
      if (state.SelfActive){
        if (state.PeerActive){
          // With both parties active, self being private alone is enough to show the lock.
          if (state.SelfPrivate){
            return new RingDownPrivacyChange(true, true);
          }

          // Both active and neither private gives no lock. For example, (true, true, false, false)
          // maps to (false, true).
          if (!state.PeerPrivate){
            return new RingDownPrivacyChange(false, true);
          }

          return new RingDownPrivacyChange(true, true);
        }

        // Self active but peer inactive: the lock follows selfPrivate alone.
        if (!state.SelfPrivate){
          return new RingDownPrivacyChange(false, true);
        }

        return new RingDownPrivacyChange(true, true);
      }

      // Self inactive while the peer is active and private: show the lock and disable the button,
      // as in (false, true, true, true) mapping to (true, false).
      if (state.PeerActive && state.PeerPrivate){
        return new RingDownPrivacyChange(true, false);
      }

      // Every other inactive-self case, such as an inactive peer or a non-private peer, shows no
      // lock and leaves the button enabled.
      return new RingDownPrivacyChange(false, true);
    }
  }
}
