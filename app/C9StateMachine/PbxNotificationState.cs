/*
 * Defines a closed set of eight notification states, each held as one shared instance in a static
 * field and told apart only by an integer tag from 0 to 7. Equality, hashing and ordering all
 * compare that tag alone, so two instances with the same tag behave as the same value. Through the
 * IPbxIconState members, each state answers three yes/no questions based on which of history,
 * voicemail and divert it combines. Text forms come from F#'s structured printf formatting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.FSharp.Core;

namespace C9StateMachine {
  [Serializable]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  public sealed class PbxNotificationState : IEquatable<PbxNotificationState>, IStructuralEquatable, IComparable<PbxNotificationState>, IComparable, IStructuralComparable, IPbxIconState {
    /// <summary>
    /// The tag identifies the case, and the Is* properties, comparisons and hash all read it, so
    /// its value must stay matched to the static instance it was built for.
    /// </summary>
    internal readonly int _tag;

    /// <summary>
    /// Internal, so outside code can only reach the eight static instances; an instance built with
    /// a tag outside 0 to 7 would fail every Is* check and get false from the icon properties.
    /// </summary>
    internal PbxNotificationState(int _tag) {
      this._tag = _tag;
    }

    /// <summary>
    /// One shared instance per case; the static property below returns this same object on every
    /// call, and the other cases follow the same pattern.
    /// </summary>
    internal static readonly PbxNotificationState _unique_All = new PbxNotificationState(0);

    public static PbxNotificationState All {
      get { return _unique_All; }
    }

    public bool IsAll {
      [DebuggerHidden]
      get { return this.Tag == 0; }
    }

    internal static readonly PbxNotificationState _unique_None = new PbxNotificationState(1);

    public static PbxNotificationState None {
      get { return _unique_None; }
    }

    public bool IsNone {
      [DebuggerHidden]
      get { return this.Tag == 1; }
    }

    internal static readonly PbxNotificationState _unique_History = new PbxNotificationState(2);

    public static PbxNotificationState History {
      get { return _unique_History; }
    }

    public bool IsHistory {
      [DebuggerHidden]
      get { return this.Tag == 2; }
    }

    internal static readonly PbxNotificationState _unique_Voicemail = new PbxNotificationState(3);

    public static PbxNotificationState Voicemail {
      get { return _unique_Voicemail; }
    }

    public bool IsVoicemail {
      [DebuggerHidden]
      get { return this.Tag == 3; }
    }

    internal static readonly PbxNotificationState _unique_Divert = new PbxNotificationState(4);

    public static PbxNotificationState Divert {
      get { return _unique_Divert; }
    }

    public bool IsDivert {
      [DebuggerHidden]
      get { return this.Tag == 4; }
    }

    internal static readonly PbxNotificationState _unique_HistoryVoicemail = new PbxNotificationState(5);

    public static PbxNotificationState HistoryVoicemail {
      get { return _unique_HistoryVoicemail; }
    }

    public bool IsHistoryVoicemail {
      [DebuggerHidden]
      get { return this.Tag == 5; }
    }

    internal static readonly PbxNotificationState _unique_HistoryDivert = new PbxNotificationState(6);

    public static PbxNotificationState HistoryDivert {
      get { return _unique_HistoryDivert; }
    }

    public bool IsHistoryDivert {
      [DebuggerHidden]
      get { return this.Tag == 6; }
    }

    internal static readonly PbxNotificationState _unique_VoicemailDivert = new PbxNotificationState(7);

    public static PbxNotificationState VoicemailDivert {
      get { return _unique_VoicemailDivert; }
    }

    public bool IsVoicemailDivert {
      [DebuggerHidden]
      get { return this.Tag == 7; }
    }

    /// <summary>
    /// Exposes the raw tag; for example, HistoryDivert reads 6 and VoicemailDivert reads 7.
    /// </summary>
    public int Tag {
      [DebuggerHidden]
      get { return this._tag; }
    }

    [DebuggerHidden]
    internal object __DebugDisplay() {
      // Builds the debugger view named in the DebuggerDisplay attribute, using F#'s structured %A
      // printing of this value.
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PbxNotificationState, string>>(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<PbxNotificationState, string>, Microsoft.FSharp.Core.Unit, string, string, string>("%+0.8A")).Invoke(this);
    }

    public override string ToString() {
      // Uses the structured %+A format, so the text follows F#'s printing of this value rather
      // than the default object text.
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PbxNotificationState, string>>(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<PbxNotificationState, string>, Microsoft.FSharp.Core.Unit, string, string, PbxNotificationState>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders by tag, so All (0) sorts first and VoicemailDivert (7) sorts last, and a null
    /// argument sorts before any state. The subtraction cannot overflow because tags stay within 0
    /// to 7; for example, History (2) against Divert (4) gives -2.
    /// </summary>
    public int CompareTo(PbxNotificationState obj) {
      if (this != null) {
        if (obj != null) {
          int thisTag = this._tag;
          int objTag = obj._tag;
          if (thisTag == objTag) {
            return 0;
          } else {
            return thisTag - objTag;
          }
        } else {
          return 1;
        }
      } else {
        if (obj != null) {
          return -1;
        } else {
          return 0;
        }
      }
    }

    public int CompareTo(object obj) {
      // The cast throws InvalidCastException for a non-null object of another type, while null
      // goes through the typed overload and yields 1.
      return this.CompareTo((PbxNotificationState)obj);
    }

    /// <summary>
    /// Uses the same tag ordering as the typed overload and never consults the comparer argument.
    /// </summary>
    public int CompareTo(object obj, IComparer comp) {
      var objTyped = (PbxNotificationState)obj;
      if (this != null) {
        if ((PbxNotificationState)obj != null) {
          int thisTag = this._tag;
          int objTag = objTyped._tag;
          if (thisTag == objTag) {
            return 0;
          } else {
            return thisTag - objTag;
          }
        } else {
          return 1;
        }
      } else {
        if ((PbxNotificationState)obj != null) {
          return -1;
        } else {
          return 0;
        }
      }
    }

    /// <summary>
    /// The hash is the tag itself, which matches Equals because Equals also compares only tags; the
    /// comparer is unused.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) {
      if (this != null) {
        return this._tag;
      } else {
        return 0;
      }
    }

    public sealed override int GetHashCode() {
      // Delegates to the comparer overload so that both hash paths give the same number.
      return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Two states are equal exactly when their tags match, and a null argument is never equal to an
    /// instance.
    /// </summary>
    public bool Equals(PbxNotificationState obj, IEqualityComparer comp) {
      if (this != null) {
        if (obj != null) {
          int thisTag = this._tag;
          int objTag = obj._tag;
          return thisTag == objTag;
        } else {
          return false;
        }
      } else {
        return (obj == null);
      }
    }

    public bool Equals(object obj, IEqualityComparer comp) {
      // Any other type, or null, yields false instead of throwing.
      if (obj is PbxNotificationState) {
        return this.Equals((PbxNotificationState)obj, comp);
      } else {
        return false;
      }
    }

    /// <summary>
    /// True for the four states that include divert: All, Divert, HistoryDivert and VoicemailDivert
    /// (tags 0, 4, 6 and 7).
    /// </summary>
    bool IPbxIconState.IsDivert {
      get {
        switch (this.Tag) {
        case 0:
        case 4:
        case 6:
        case 7:
        return true;

        default:
        return false;
        }
      }
    }
    /// <summary>
    /// True for the four states that include voicemail: All, Voicemail, HistoryVoicemail and
    /// VoicemailDivert (tags 0, 3, 5 and 7).
    /// </summary>
    bool IPbxIconState.HasVoicemail {
      get {
        switch (this.Tag) {
        case 0:
        case 3:
        case 5:
        case 7:
        return true;

        default:
        return false;
        }
      }
    }
    /// <summary>
    /// True exactly for the states that include history: All, History, HistoryVoicemail and
    /// HistoryDivert (tags 0, 2, 5 and 6). None, Voicemail, Divert and VoicemailDivert return
    /// false.
    /// </summary>
    bool IPbxIconState.IsActive {
      get {
        switch (this.Tag) {
        case 0:
        case 2:
        case 5:
        case 6:
        return true;

        default:
        return false;
        }
      }
    }

    /// <summary>
    /// Performs the same tag test as the comparer overload and serves IEquatable callers such as
    /// generic collections.
    /// </summary>
    public bool Equals(PbxNotificationState obj) {
      if (this != null) {
        if (obj != null) {
          int thisTag = this._tag;
          int objTag = obj._tag;
          return thisTag == objTag;
        } else {
          return false;
        }
      } else {
        return (obj == null);
      }
    }

    public sealed override bool Equals(object obj) {
      // Null or another type returns false, and a matching type falls through to the tag
      // comparison.
      if (obj is PbxNotificationState) {
        return this.Equals((PbxNotificationState)obj);
      } else {
        return false;
      }
    }
  }

}
