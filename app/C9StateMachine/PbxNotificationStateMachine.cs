/*
 * Turns three independent flags into one of the eight shared notification states. It holds no
 * fields or stored state, so each call depends only on its arguments. The nested checks test
 * history first, then voicemail, then divert.
 */
using System;
using Microsoft.FSharp.Core;

namespace C9StateMachine {
  [Serializable]
  public class PbxNotificationStateMachine {

    /// <summary>
    /// Every flag combination maps to a distinct state. For example, (false, true, true) takes the
    /// no-history branch, then the voicemail branch, then the divert branch, giving
    /// VoicemailDivert, while all three false gives None.
    /// </summary>
    public PbxNotificationState GetState(bool hasHistory, bool hasVoicemail, bool hasDivert) {
      if (hasHistory) {
        if (hasVoicemail) {
          if(hasDivert) {
          
            return PbxNotificationState.All;
          
          } else {
          
            return PbxNotificationState.HistoryVoicemail;
          
          }
        
        } else {
          
          if(hasDivert) {
          
            return PbxNotificationState.HistoryDivert;
          
          } else {
          
            return PbxNotificationState.History;
          
          }
        
        }
      
      } else {
        
        if (hasVoicemail) {
          
          if(hasDivert) {
          
            return PbxNotificationState.VoicemailDivert;
          
          } else {
          
            return PbxNotificationState.Voicemail;
          
          }
        
        } else {
          
          if (hasDivert) {
          
            return PbxNotificationState.Divert;
          
          } else {
          
            return PbxNotificationState.None;
          
          }
        
        }
      
      }
    }
  }
}
