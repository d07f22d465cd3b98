/*
 * Turns the preconditions of one call-state event into a state change. GetState branches on the
 * tag of the previous state, then on up to fifteen boolean flags in a fixed nested order, and
 * every leaf calls Transition with a rule number. Transition is a flat table that builds a new
 * CdtStateChange for that number: target state, transition actions, call-record action, ring
 * actions, two numbers and a click-handler mode. Rule 0 is used for every rejected combination and
 * every unhandled tag, and it builds the Invalid change. Neither method keeps state, so the result
 * depends only on the flags read.
 */
using System;

namespace C9StateMachine {
  /// <summary>
  /// Holds only static members and keeps no state between calls, so concurrent calls to GetState do
  /// not affect each other.
  /// </summary>
  [Serializable]
  public class CdtStateMachineZero {
    /// <summary>
    /// Maps one set of preconditions to one state change. The tag of previousState picks a branch, then the
    /// boolean fields are tested in a fixed nested order until a rule number is reached. Any
    /// combination the tree does not accept ends in Transition(0), which yields CdtState.Invalid
    /// with rule 0. Callers should treat that result as "no transition for this input", not as a
    /// real state. The result depends only on the fields read here, so the same preconditions
    /// always give the same rule.
    /// </summary>
    public static CdtStateChange GetState(CdtStatePreconditions state) {
      // Only tags 1, 2, 3, 4, 6, 7, 8, 9 and 11 through 21 have branches. Tags 5 and 10, zero,
      // negative tags and anything above 21 drop to the default case and give the Invalid result.
      // Adding a tag needs a new case here, or its events will be rejected silently.
      switch (state.previousState.Tag) {
        // Under this tag, allActivePeerNormalHold, gwChannel, gwMicOn and hasFarEnd are tested first and pick a sub-tree; the later flags
        // refine it. Within a sub-tree the nesting order decides precedence. For example, with hasFarEnd
        // set, inConfLeg1 is tested before inConfLeg2, so inConfLeg1 and inConfLeg2 both true gives the inConfLeg1 outcome.
        case 1:
          // Worked example for tag 1: set allActivePeerNormalHold, gwChannel, gwMicOn, hasFarEnd,
          // peerMicOn and selfMicOn, with every other flag clear. The input passes no conference
          // or supervisor test and clears the guard before the selfHold test. It lands on rule 91
          // (AllBusy with CanHold and CanConfHold and a Barge event). The same input with
          // selfMicOn clear gives rule 84 (AllHeld with a UserRelease stop) instead.
          if (state.allActivePeerNormalHold) {
            if (state.gwChannel) {
              if (state.gwMicOn) {
                if (state.hasFarEnd) {
                  // With inConfLeg1 set in this sub-tree, every combination is rejected; the other flags
                  // are never read.
                  if (state.inConfLeg1) {
                    return Transition(0);
                  }
                  if (state.inConfLeg2) {
                    if (state.isSupervisor) {
                      // Several guards require selfMicOn to be true and others to be false. A rule is
                      // returned only when the exact expected pattern holds, so one extra flag
                      // turns an otherwise valid input into Invalid.
                      if (state.meConfHold || state.meTransferHold || state.peerConfHold || state.peerTransferHold || state.selfHold || !state.selfMicOn) {
                        return Transition(0);
                      }
                      // Rules 175 and 195 below are among those whose fifth constructor value is
                      // non-zero (2 and 4), unlike the plain rules, which pass 0.
                      return Transition(175);
                    }
                    // This guard needs peerMicOn set and never reads peerConfHold, so rule 195
                    // accepts either peerConfHold value. The supervisor arm just above does the
                    // reverse: it rejects peerConfHold and never reads peerMicOn. For example,
                    // inConfLeg2 with peerConfHold, peerMicOn and selfMicOn set and the other
                    // holds clear gives 195 without isSupervisor and Invalid with it.
                    if (state.meConfHold || state.meTransferHold || !state.peerMicOn || state.peerTransferHold || state.selfHold || !state.selfMicOn) {
                      return Transition(0);
                    }
                    return Transition(195);
                  }
                  // Once both conference legs are clear, isSupervisor set rejects the input
                  // outright. So in this sub-tree a supervisor is accepted only on the inConfLeg2
                  // path, as rule 175.
                  if (state.isSupervisor) {
                    return Transition(0);
                  }
                  if (state.meConfHold) {
                    // Rule 85 leaves peerMicOn unread, so it is reached with the peer microphone
                    // on or off, as long as meConfHold and selfMicOn are set and the listed holds
                    // are clear. peerConfHold set is rejected here, whereas the
                    // allActivePeerNormalHold-clear branch sends it on to rule 86.
                    if (state.meTransferHold || state.peerConfHold || state.peerTransferHold || state.selfHold || !state.selfMicOn) {
                      return Transition(0);
                    }
                    return Transition(85);
                  }
                  // In this branch the remaining path needs peerMicOn set and peerConfHold,
                  // meTransferHold and peerTransferHold clear. Inputs that the
                  // allActivePeerNormalHold-clear branch maps to rules 80, 82, 87, 88, 89, 90, 92
                  // or 93 therefore have no outcome here and become Invalid.
                  if (state.meTransferHold || state.peerConfHold || !state.peerMicOn || state.peerTransferHold) {
                    return Transition(0);
                  }
                  // selfHold set with selfMicOn clear is rejected, while selfHold and selfMicOn both set give rule 83. With
                  // selfHold clear, selfMicOn chooses between rules 91 and 84, so selfMicOn is read on both paths.
                  if (state.selfHold) {
                    return state.selfMicOn ? Transition(83) : Transition(0);
                  }
                  return state.selfMicOn ? Transition(91) : Transition(84);
                }
                // When gwMicOn is set but hasFarEnd is not, the same guard and rule 95 recur across several
                // sub-trees. Rule 95 is therefore reachable from many flag combinations, and
                // changing that rule changes all of them at once.
                if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || !state.selfMicOn) {
                  return Transition(0);
                }
                return Transition(95);
              }
              // These fall-through guards read only hasFarEnd, inConfLeg1, inConfLeg2,
              // isSupervisor and selfMicOn, so every hold flag and peerMicOn are ignored on the
              // way to rule 95. For example, take gwChannel and selfMicOn set, selfHold,
              // meConfHold and peerTransferHold also set, and gwMicOn and hasFarEnd clear. That
              // still gives rule 95 with allActivePeerNormalHold either way.
              if (state.hasFarEnd || state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || !state.selfMicOn) {
                return Transition(0);
              }
              return Transition(95);
            }
            if (state.gwMicOn) {
              if (state.hasFarEnd || state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || !state.selfMicOn) {
                return Transition(0);
              }
              return Transition(95);
            }
            // With allActivePeerNormalHold set and only hasFarEnd set among gwChannel, gwMicOn and hasFarEnd, the outcome is rule 94 (Initiated)
            // rather than rule 95 (Offline). This is the one spot where hasFarEnd alone changes the
            // target in this sub-tree.
            if (state.hasFarEnd) {
              // The rule-94 guard also rejects meConfHold, meTransferHold, peerTransferHold and
              // selfHold, which the rule-95 guards do not. It still never reads peerConfHold or
              // peerMicOn. So hasFarEnd with selfMicOn and peerConfHold set gives 94, while adding
              // selfHold makes the input Invalid.
              if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || state.peerTransferHold || state.selfHold || !state.selfMicOn) {
                return Transition(0);
              }
              return Transition(94);
            }
            if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || !state.selfMicOn) {
              return Transition(0);
            }
            return Transition(95);
          }
          // This is the allActivePeerNormalHold-clear branch. It mirrors the allActivePeerNormalHold-set branch above, but once gwChannel, gwMicOn and
          // hasFarEnd are all set it checks more flags (peerConfHold, peerMicOn, peerTransferHold) and so reaches more distinct rules.
          if (state.gwChannel) {
            if (state.gwMicOn) {
              if (state.hasFarEnd) {
                if (state.inConfLeg1) {
                  // inConfLeg1 set needs peerConfHold and peerMicOn true with every other listed flag false except selfMicOn; only
                  // then is rule 185 returned.
                  if (state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || !state.peerConfHold || !state.peerMicOn || state.peerTransferHold || state.selfHold || !state.selfMicOn) {
                    return Transition(0);
                  }
                  return Transition(185);
                }
                // This inConfLeg2 arm repeats the guards and rules of the matching arm in the
                // allActivePeerNormalHold-set branch. For inConfLeg2 inputs,
                // allActivePeerNormalHold makes no difference: both branches give 175 with
                // isSupervisor and 195 without. The branches part at the inConfLeg1 arm above,
                // since the set branch rejects every inConfLeg1 input.
                if (state.inConfLeg2) {
                  if (state.isSupervisor) {
                    if (state.meConfHold || state.meTransferHold || state.peerConfHold || state.peerTransferHold || state.selfHold || !state.selfMicOn) {
                      return Transition(0);
                    }
                    return Transition(175);
                  }
                  if (state.meConfHold || state.meTransferHold || !state.peerMicOn || state.peerTransferHold || state.selfHold || !state.selfMicOn) {
                    return Transition(0);
                  }
                  return Transition(195);
                }
                if (state.isSupervisor) {
                  return Transition(0);
                }
                // Here meConfHold is tested before meTransferHold. With meConfHold set, meTransferHold set is rejected at once, so a
                // combination with both meConfHold and meTransferHold true never reaches rule 88 further down.
                if (state.meConfHold) {
                  if (state.meTransferHold) {
                    return Transition(0);
                  }
                  // With meConfHold set, peerConfHold decides between rule 86 (which also requires peerMicOn) and rule 85
                  // (which does not test peerMicOn).
                  if (state.peerConfHold) {
                    // Rule 86 is the only rule anywhere in the table that carries
                    // AutoDropConfHold. It needs the conference hold on both sides (meConfHold and
                    // peerConfHold), both microphones on, and peerTransferHold and selfHold clear.
                    if (!state.peerMicOn || state.peerTransferHold || state.selfHold || !state.selfMicOn) {
                      return Transition(0);
                    }
                    return Transition(86);
                  }
                  // Without peerConfHold, peerMicOn is not read. So meConfHold with selfMicOn set
                  // gives rule 85 here, exactly as in the allActivePeerNormalHold-set branch,
                  // whatever the peer microphone.
                  if (state.peerTransferHold || state.selfHold || !state.selfMicOn) {
                    return Transition(0);
                  }
                  return Transition(85);
                }
                if (state.meTransferHold) {
                  // Rule 88 ignores peerMicOn: meTransferHold and selfMicOn set, with every flag
                  // after isSupervisor otherwise clear, gives 88 with the peer microphone on or
                  // off. meConfHold is already known to be clear here, because the meConfHold arm
                  // above returns on every path.
                  if (state.peerConfHold || state.peerTransferHold || state.selfHold || !state.selfMicOn) {
                    return Transition(0);
                  }
                  return Transition(88);
                }
                if (state.peerConfHold) {
                  // With peerConfHold set, peerMicOn must be on. The accepted outcomes are 81
                  // (selfHold and selfMicOn set), 92 (selfMicOn set, selfHold clear) and 87 (both
                  // clear). selfHold set with selfMicOn clear is Invalid.
                  if (!state.peerMicOn || state.peerTransferHold) {
                    return Transition(0);
                  }
                  if (state.selfHold) {
                    return state.selfMicOn ? Transition(81) : Transition(0);
                  }
                  return state.selfMicOn ? Transition(92) : Transition(87);
                }
                // peerMicOn with peerTransferHold set and selfHold clear chooses rule 89 or rule 90 by selfMicOn. Both selfMicOn values are
                // accepted here, unlike most leaves.
                if (state.peerMicOn) {
                  if (state.peerTransferHold) {
                    if (state.selfHold) {
                      return Transition(0);
                    }
                    return state.selfMicOn ? Transition(89) : Transition(90);
                  }
                  // Rule 81 is reached from both the peerConfHold arm above and this arm. So with
                  // selfHold and selfMicOn set and peerMicOn on, peerConfHold does not change the
                  // result.
                  if (state.selfHold) {
                    return state.selfMicOn ? Transition(81) : Transition(0);
                  }
                  // Rule 91 here matches the allActivePeerNormalHold-set branch for the same
                  // input. With selfMicOn clear, however, this branch gives 79 (UBusy with a
                  // UserRelease stop), where the set branch gives 84 (AllHeld).
                  return state.selfMicOn ? Transition(91) : Transition(79);
                }
                // By this point meTransferHold, peerConfHold and peerMicOn are all false. peerTransferHold set is rejected; otherwise selfHold and
                // selfMicOn choose among rules 82, 80 and 93.
                if (state.peerTransferHold) {
                  return Transition(0);
                }
                if (state.selfHold) {
                  return state.selfMicOn ? Transition(82) : Transition(0);
                }
                // Rule 93 differs from rule 91 only by adding CanXferHold, and is taken when
                // peerMicOn is clear. Rule 80 is the selfMicOn-clear outcome here; it is URing
                // with HsStop and a UserRelease stop that clears the UCID.
                return state.selfMicOn ? Transition(93) : Transition(80);
              }
              // From here to the end of tag 1, every guard and rule repeats the
              // allActivePeerNormalHold-set branch. allActivePeerNormalHold therefore matters only
              // once gwChannel, gwMicOn and hasFarEnd are all set.
              if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || !state.selfMicOn) {
                return Transition(0);
              }
              return Transition(95);
            }
            if (state.hasFarEnd || state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || !state.selfMicOn) {
              return Transition(0);
            }
            return Transition(95);
          }
          if (state.gwMicOn) {
            if (state.hasFarEnd || state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || !state.selfMicOn) {
              return Transition(0);
            }
            return Transition(95);
          }
          if (state.hasFarEnd) {
            if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || state.peerTransferHold || state.selfHold || !state.selfMicOn) {
              return Transition(0);
            }
            return Transition(94);
          }
          if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || !state.selfMicOn) {
            return Transition(0);
          }
          return Transition(95);

        // Under this tag, most leaves need selfMicOn false. `state.selfMicOn ? Transition(0) : ...` rejects the
        // selfMicOn-true case outright.
        case 2:
          if (state.allActivePeerNormalHold) {
            if (state.gwChannel) {
              if (state.gwMicOn) {
                if (state.hasFarEnd) {
                  // With allActivePeerNormalHold set, inConfLeg1 is rejected outright, while the
                  // allActivePeerNormalHold-clear branch below accepts it as rule 130.
                  if (state.inConfLeg1) {
                    return Transition(0);
                  }
                  if (state.inConfLeg2) {
                    if (state.isSupervisor || state.meConfHold || state.meTransferHold || state.peerConfHold || !state.peerMicOn || state.peerTransferHold || state.selfHold) {
                      return Transition(0);
                    }
                    // selfMicOn true is rejected, so rule 199 is taken only when selfMicOn is false.
                    return state.selfMicOn ? Transition(0) : Transition(199);
                  }
                  // After the conference and supervisor tests, any of meConfHold, meTransferHold
                  // or peerConfHold rejects, so this branch has no hold-based rules. Only
                  // peerMicOn, peerTransferHold, selfHold and selfMicOn remain, and they choose
                  // among 125, 126 and Invalid.
                  if (state.isSupervisor || state.meConfHold || state.meTransferHold || state.peerConfHold) {
                    return Transition(0);
                  }
                  if (state.peerMicOn) {
                    if (state.peerTransferHold || state.selfHold) {
                      return Transition(0);
                    }
                    // Here both selfMicOn values are accepted: rule 126 when selfMicOn is true, rule 125 when it
                    // is false.
                    return state.selfMicOn ? Transition(126) : Transition(125);
                  }
                  // With peerMicOn clear, only selfMicOn set is accepted, again as rule 126. So
                  // when selfMicOn is set, the peer microphone does not change the rule; when it
                  // is clear, peerMicOn separates 125 (on) from Invalid (off). Rule 126 starts the
                  // call reference with a Hold event and creates the UCID.
                  if (state.peerTransferHold || state.selfHold || !state.selfMicOn) {
                    return Transition(0);
                  }
                  return Transition(126);
                }
                // Worked example: tag 2 with allActivePeerNormalHold, gwChannel, gwMicOn and
                // peerMicOn set, and hasFarEnd, every conference, supervisor and hold flag and
                // selfMicOn clear. This passes the guard and gives rule 129 (Offline with HsStop
                // and a UCID clear). Setting selfMicOn makes the same input Invalid.
                if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || state.peerConfHold || !state.peerMicOn || state.peerTransferHold || state.selfHold) {
                  return Transition(0);
                }
                return state.selfMicOn ? Transition(0) : Transition(129);
              }
              if (state.hasFarEnd || state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || state.peerConfHold || !state.peerMicOn || state.peerTransferHold || state.selfHold) {
                return Transition(0);
              }
              return state.selfMicOn ? Transition(0) : Transition(129);
            }
            if (state.gwMicOn) {
              if (state.hasFarEnd || state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || state.peerConfHold || !state.peerMicOn || state.peerTransferHold || state.selfHold) {
                return Transition(0);
              }
              return state.selfMicOn ? Transition(0) : Transition(129);
            }
            if (state.hasFarEnd) {
              // hasFarEnd alone among gwChannel, gwMicOn and hasFarEnd gives rule 128
              // (PeerInitiated with HsStop) instead of 129. It uses the same guard, which requires
              // peerMicOn on and every hold clear.
              if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || state.peerConfHold || !state.peerMicOn || state.peerTransferHold || state.selfHold) {
                return Transition(0);
              }
              return state.selfMicOn ? Transition(0) : Transition(128);
            }
            if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || state.peerConfHold || !state.peerMicOn || state.peerTransferHold || state.selfHold) {
              return Transition(0);
            }
            return state.selfMicOn ? Transition(0) : Transition(129);
          }
          // When allActivePeerNormalHold is clear, gwChannel, gwMicOn and hasFarEnd must all be set; otherwise the input is rejected
          // before any other flag is read.
          if (!state.gwChannel || !state.gwMicOn || !state.hasFarEnd) {
            return Transition(0);
          }
          // inConfLeg1, inConfLeg2 and isSupervisor each lead to the same guard and the same rule 130. They are tested in
          // order, so only the first one set is checked.
          if (state.inConfLeg1) {
            // These three guards require peerMicOn clear rather than set, and none reads the other
            // two of inConfLeg1, inConfLeg2 and isSupervisor. For example, inConfLeg1, inConfLeg2
            // and isSupervisor all set, with peerMicOn, every hold and selfMicOn clear, takes the
            // inConfLeg1 arm. It gives rule 130 (URing with a disabled click handler).
            if (state.meConfHold || state.meTransferHold || state.peerConfHold || state.peerMicOn || state.peerTransferHold || state.selfHold) {
              return Transition(0);
            }
            return state.selfMicOn ? Transition(0) : Transition(130);
          }
          if (state.inConfLeg2) {
            if (state.meConfHold || state.meTransferHold || state.peerConfHold || state.peerMicOn || state.peerTransferHold || state.selfHold) {
              return Transition(0);
            }
            return state.selfMicOn ? Transition(0) : Transition(130);
          }
          if (state.isSupervisor) {
            if (state.meConfHold || state.meTransferHold || state.peerConfHold || state.peerMicOn || state.peerTransferHold || state.selfHold) {
              return Transition(0);
            }
            return state.selfMicOn ? Transition(0) : Transition(130);
          }
          // If none of inConfLeg1, inConfLeg2 or isSupervisor is set, selfMicOn true gives rule 126 whatever peerMicOn is. peerMicOn is read only
          // when selfMicOn is false: rule 127 when peerMicOn is set, otherwise rule 130.
          if (state.meConfHold || state.meTransferHold || state.peerConfHold || state.peerTransferHold || state.selfHold) {
            return Transition(0);
          }
          if (state.selfMicOn) {
            return Transition(126);
          }
          return state.peerMicOn ? Transition(127) : Transition(130);

        // Most leaves under this tag require selfHold and selfMicOn both true. The fall-through rules 113 and
        // 114 share one long guard that rejects any other flag.
        case 3:
          if (state.allActivePeerNormalHold) {
            if (state.gwChannel) {
              if (state.gwMicOn) {
                if (state.hasFarEnd) {
                  // No path in tag 3 accepts inConfLeg1: every guard under this tag rejects it.
                  // Only inConfLeg2 has conference rules here (179, 197 and 178).
                  if (state.inConfLeg1) {
                    return Transition(0);
                  }
                  if (state.inConfLeg2) {
                    if (state.isSupervisor) {
                      // The isSupervisor and not-isSupervisor arms use the same guard but return different rules (179
                      // and 197). Their fifth values differ (2 and 4).
                      if (state.meConfHold || state.meTransferHold || state.peerConfHold || !state.peerMicOn || state.peerTransferHold || !state.selfHold || !state.selfMicOn) {
                        return Transition(0);
                      }
                      return Transition(179);
                    }
                    if (state.meConfHold || state.meTransferHold || state.peerConfHold || !state.peerMicOn || state.peerTransferHold || !state.selfHold || !state.selfMicOn) {
                      return Transition(0);
                    }
                    return Transition(197);
                  }
                  // Here peerMicOn must be set, and selfHold clear is allowed. selfMicOn set gives
                  // 111 (AllBusy with CanHold and CanConfHold, starting the call reference with a
                  // Hold event), selfMicOn clear gives 108, and selfHold with selfMicOn gives 109.
                  // Only selfHold set with selfMicOn clear is Invalid.
                  if (state.isSupervisor || state.meConfHold || state.meTransferHold || state.peerConfHold || !state.peerMicOn || state.peerTransferHold) {
                    return Transition(0);
                  }
                  if (state.selfHold) {
                    return state.selfMicOn ? Transition(109) : Transition(0);
                  }
                  return state.selfMicOn ? Transition(111) : Transition(108);
                }
                // The rule-114 and rule-113 guards never read peerMicOn, so these fall-through
                // outcomes accept the peer microphone either way. They need selfHold and selfMicOn
                // set and every other listed flag clear. Both rules carry AutoDrop then HsStop,
                // and only 114 also clears the UCID.
                if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || state.peerConfHold || state.peerTransferHold || !state.selfHold || !state.selfMicOn) {
                  return Transition(0);
                }
                return Transition(114);
              }
              if (state.hasFarEnd || state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || state.peerConfHold || state.peerTransferHold || !state.selfHold || !state.selfMicOn) {
                return Transition(0);
              }
              return Transition(114);
            }
            if (state.gwMicOn) {
              if (state.hasFarEnd || state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || state.peerConfHold || state.peerTransferHold || !state.selfHold || !state.selfMicOn) {
                return Transition(0);
              }
              return Transition(114);
            }
            // When hasFarEnd is the only one set among gwChannel, gwMicOn and hasFarEnd, this gives rule 113 (Initiated)
            // instead of rule 114 (Offline), as in the other tags.
            if (state.hasFarEnd) {
              if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || state.peerConfHold || state.peerTransferHold || !state.selfHold || !state.selfMicOn) {
                return Transition(0);
              }
              return Transition(113);
            }
            // Worked example: tag 3 with only selfHold and selfMicOn set passes every test down to
            // this guard and gives rule 114 (Offline). Adding hasFarEnd gives 113 (Initiated) from
            // the arm just above. Clearing selfHold makes either input Invalid.
            if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || state.peerConfHold || state.peerTransferHold || !state.selfHold || !state.selfMicOn) {
              return Transition(0);
            }
            return Transition(114);
          }
          if (state.gwChannel) {
            if (state.gwMicOn) {
              if (state.hasFarEnd) {
                if (state.inConfLeg1) {
                  return Transition(0);
                }
                if (state.inConfLeg2) {
                  // Here isSupervisor must be set, which is the reverse of its sibling paths. peerMicOn must be
                  // clear, where many other paths require it to be set.
                  if (!state.isSupervisor || state.meConfHold || state.meTransferHold || state.peerConfHold || state.peerMicOn || state.peerTransferHold || !state.selfHold || !state.selfMicOn) {
                    return Transition(0);
                  }
                  return Transition(178);
                }
                if (state.isSupervisor || state.meConfHold || state.meTransferHold || state.peerConfHold) {
                  return Transition(0);
                }
                // Rule 110 is IHold with AutoDrop. It needs peerMicOn on, selfHold and selfMicOn
                // set, and peerTransferHold clear.
                if (state.peerMicOn) {
                  if (state.peerTransferHold || !state.selfHold || !state.selfMicOn) {
                    return Transition(0);
                  }
                  return Transition(110);
                }
                // At this depth the allActivePeerNormalHold-set branch rejects peerMicOn clear,
                // but this branch accepts it. selfHold with selfMicOn gives 106 (AllHold),
                // selfMicOn alone gives 112 (AllBusy with all three Can actions), and neither
                // gives 107 (URing). peerTransferHold set is Invalid.
                if (state.peerTransferHold) {
                  return Transition(0);
                }
                if (state.selfHold) {
                  return state.selfMicOn ? Transition(106) : Transition(0);
                }
                return state.selfMicOn ? Transition(112) : Transition(107);
              }
              // From here to the end of tag 3, the guards and rules match the
              // allActivePeerNormalHold-set branch. allActivePeerNormalHold therefore only affects
              // inputs with gwChannel, gwMicOn and hasFarEnd all set.
              if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || state.peerConfHold || state.peerTransferHold || !state.selfHold || !state.selfMicOn) {
                return Transition(0);
              }
              return Transition(114);
            }
            if (state.hasFarEnd || state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || state.peerConfHold || state.peerTransferHold || !state.selfHold || !state.selfMicOn) {
              return Transition(0);
            }
            return Transition(114);
          }
          if (state.gwMicOn) {
            if (state.hasFarEnd || state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || state.peerConfHold || state.peerTransferHold || !state.selfHold || !state.selfMicOn) {
              return Transition(0);
            }
            return Transition(114);
          }
          if (state.hasFarEnd) {
            if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || state.peerConfHold || state.peerTransferHold || !state.selfHold || !state.selfMicOn) {
              return Transition(0);
            }
            return Transition(113);
          }
          if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || state.peerConfHold || state.peerTransferHold || !state.selfHold || !state.selfMicOn) {
            return Transition(0);
          }
          return Transition(114);

        // This tag never reads allActivePeerNormalHold, and gwConnected is read only when gwChannel is set. inConfLeg1 through peerConfHold, peerTransferHold and selfHold
        // matter only where the code names them.
        case 4:
          // Tag 4 never reads inConfLeg1, inConfLeg2, isSupervisor, meConfHold, meTransferHold,
          // peerConfHold or peerTransferHold. Conference, supervisor and transfer flags never
          // change its result, and selfHold is read on the rule-61 path only.
          if (state.gwChannel) {
            // With gwChannel and gwConnected both set, gwMicOn and hasFarEnd choose between rule 61 (which also needs selfHold
            // clear) and rule 63.
            if (state.gwConnected) {
              if (state.gwMicOn) {
                if (state.hasFarEnd) {
                  if (!state.peerMicOn || state.selfHold || !state.selfMicOn) {
                    return Transition(0);
                  }
                  return Transition(61);
                }
                // With hasFarEnd clear, the result is rule 63 whenever both microphones are on,
                // whether gwConnected is set or not. The same two-microphone guard recurs on every
                // other rule-63 path in this tag.
                if (!state.peerMicOn || !state.selfMicOn) {
                  return Transition(0);
                }
                return Transition(63);
              }
              if (state.hasFarEnd || !state.peerMicOn || !state.selfMicOn) {
                return Transition(0);
              }
              return Transition(63);
            }
            // With gwConnected clear and gwMicOn and hasFarEnd set, peerMicOn and selfMicOn map to four outcomes: 58, 60, 59, or
            // reject. This is the only all-cases leaf under this tag.
            if (state.gwMicOn) {
              if (state.hasFarEnd) {
                if (state.peerMicOn) {
                  return state.selfMicOn ? Transition(58) : Transition(60);
                }
                return state.selfMicOn ? Transition(59) : Transition(0);
              }
              if (!state.peerMicOn || !state.selfMicOn) {
                return Transition(0);
              }
              return Transition(63);
            }
            if (state.hasFarEnd || !state.peerMicOn || !state.selfMicOn) {
              return Transition(0);
            }
            return Transition(63);
          }
          if (state.gwMicOn) {
            if (state.hasFarEnd || !state.peerMicOn || !state.selfMicOn) {
              return Transition(0);
            }
            return Transition(63);
          }
          // hasFarEnd alone among gwChannel, gwMicOn and hasFarEnd gives rule 62 (Initiated with
          // DisplayError, AutoDrop and HsStop), under the same two-microphone guard. gwConnected
          // is not read on this path, because it is tested only inside the gwChannel arm.
          if (state.hasFarEnd) {
            if (!state.peerMicOn || !state.selfMicOn) {
              return Transition(0);
            }
            return Transition(62);
          }
          // Worked example: tag 4 with every flag clear fails this guard and is Invalid. With only
          // peerMicOn and selfMicOn set, it gives rule 63: Offline with AutoDrop, HsStop and an
          // IncompleteRelease stop that clears the UCID.
          if (!state.peerMicOn || !state.selfMicOn) {
            return Transition(0);
          }
          return Transition(63);

        // This tag never reads allActivePeerNormalHold until gwChannel, gwMicOn and hasFarEnd are all set with none of inConfLeg1, inConfLeg2, isSupervisor or meConfHold.
        // It then uses allActivePeerNormalHold to choose between two parallel sub-trees.
        case 6:
          if (state.gwChannel) {
            if (state.gwMicOn) {
              if (state.hasFarEnd) {
                if (state.inConfLeg1) {
                  // inConfLeg1 set needs isSupervisor and meConfHold set with inConfLeg2 clear, the reverse of the inConfLeg1 pattern under
                  // tag 1.
                  if (state.inConfLeg2 || !state.isSupervisor || !state.meConfHold || state.meTransferHold || state.peerConfHold || state.peerTransferHold || state.selfHold || !state.selfMicOn) {
                    return Transition(0);
                  }
                  return Transition(171);
                }
                // The inConfLeg2 arm needs the same supervisor and meConfHold pattern as the
                // inConfLeg1 arm and gives rule 180 instead of 171. These are the only tag-6
                // leaves that accept isSupervisor. Both rules carry a non-zero fifth value (2 and
                // 1), and only 180 adds HsStop.
                if (state.inConfLeg2) {
                  if (!state.isSupervisor || !state.meConfHold || state.meTransferHold || state.peerConfHold || state.peerTransferHold || state.selfHold || !state.selfMicOn) {
                    return Transition(0);
                  }
                  return Transition(180);
                }
                if (state.isSupervisor) {
                  return Transition(0);
                }
                // This meConfHold arm has the same shape and guards as the one in tag 1's
                // allActivePeerNormalHold-clear branch. It returns 152 and 151, both
                // IConferenceHold with no actions, where tag 1 returns 86 and 85. Because
                // allActivePeerNormalHold is read only after this arm, the arm is reached with
                // that flag either way.
                if (state.meConfHold) {
                  if (state.meTransferHold) {
                    return Transition(0);
                  }
                  if (state.peerConfHold) {
                    if (!state.peerMicOn || state.peerTransferHold || state.selfHold || !state.selfMicOn) {
                      return Transition(0);
                    }
                    return Transition(152);
                  }
                  if (state.peerTransferHold || state.selfHold || !state.selfMicOn) {
                    return Transition(0);
                  }
                  return Transition(151);
                }
                // The allActivePeerNormalHold-set and allActivePeerNormalHold-clear sub-trees that follow give the same rules 156 and 157
                // for selfMicOn true. They differ only in the selfMicOn-false and selfHold outcomes.
                if (state.allActivePeerNormalHold) {
                  // With allActivePeerNormalHold set and peerMicOn off, only selfMicOn set with
                  // selfHold clear is accepted, as rule 157. The clear branch below also maps
                  // selfHold with selfMicOn to 154, and both clear to 158.
                  if (state.meTransferHold || state.peerConfHold) {
                    return Transition(0);
                  }
                  if (state.peerMicOn) {
                    if (state.peerTransferHold) {
                      return Transition(0);
                    }
                    if (state.selfHold) {
                      return state.selfMicOn ? Transition(155) : Transition(0);
                    }
                    return state.selfMicOn ? Transition(156) : Transition(160);
                  }
                  if (state.peerTransferHold || state.selfHold || !state.selfMicOn) {
                    return Transition(0);
                  }
                  return Transition(157);
                }
                if (state.meTransferHold || state.peerConfHold) {
                  return Transition(0);
                }
                // Worked example: tag 6 with gwChannel, gwMicOn, hasFarEnd, peerMicOn and
                // selfMicOn set and every other flag clear gives rule 156: AllBusy with CanHold
                // and CanConfHold, starting a ConfHold call reference. Clearing selfMicOn gives
                // 159 here, or 160 if allActivePeerNormalHold is set.
                if (state.peerMicOn) {
                  if (state.peerTransferHold) {
                    return Transition(0);
                  }
                  if (state.selfHold) {
                    return state.selfMicOn ? Transition(153) : Transition(0);
                  }
                  return state.selfMicOn ? Transition(156) : Transition(159);
                }
                if (state.peerTransferHold) {
                  return Transition(0);
                }
                if (state.selfHold) {
                  return state.selfMicOn ? Transition(154) : Transition(0);
                }
                return state.selfMicOn ? Transition(157) : Transition(158);
              }
              // The fall-through guards under this tag require meConfHold to be set (!state.meConfHold rejects),
              // which is the opposite of most other tags.
              if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || !state.meConfHold || state.meTransferHold || state.peerConfHold || state.peerTransferHold || state.selfHold || !state.selfMicOn) {
                return Transition(0);
              }
              return Transition(162);
            }
            if (state.hasFarEnd || state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || !state.meConfHold || state.meTransferHold || state.peerConfHold || state.peerTransferHold || state.selfHold || !state.selfMicOn) {
              return Transition(0);
            }
            return Transition(162);
          }
          if (state.gwMicOn) {
            if (state.hasFarEnd || state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || !state.meConfHold || state.meTransferHold || state.peerConfHold || state.peerTransferHold || state.selfHold || !state.selfMicOn) {
              return Transition(0);
            }
            return Transition(162);
          }
          // hasFarEnd alone among gwChannel, gwMicOn and hasFarEnd gives rule 161 (Initiated),
          // where the other fall-throughs give 162 (Offline). Both carry AutoDrop and HsStop, and
          // only 162 clears the UCID.
          if (state.hasFarEnd) {
            if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || !state.meConfHold || state.meTransferHold || state.peerConfHold || state.peerTransferHold || state.selfHold || !state.selfMicOn) {
              return Transition(0);
            }
            return Transition(161);
          }
          // Worked example: tag 6 with only meConfHold and selfMicOn set gives rule 162, and the
          // same input without meConfHold is Invalid. So under tag 6, an input with every hold
          // clear is accepted only inside the sub-tree where gwChannel, gwMicOn and hasFarEnd are
          // set.
          if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || !state.meConfHold || state.meTransferHold || state.peerConfHold || state.peerTransferHold || state.selfHold || !state.selfMicOn) {
            return Transition(0);
          }
          return Transition(162);

        // Under this tag every accepted rule except 14 needs selfMicOn false. allActivePeerNormalHold set short-circuits
        // everything else and needs only hasFarEnd and peerMicOn clear.
        case 7:
          if (state.allActivePeerNormalHold) {
            // Tag 7 never reads inConfLeg1, inConfLeg2 or isSupervisor, so conference and
            // supervisor flags never change its result. With allActivePeerNormalHold set, only
            // hasFarEnd, peerMicOn and selfMicOn are read. For example, allActivePeerNormalHold
            // with every hold flag set, but hasFarEnd, peerMicOn and selfMicOn clear, still gives
            // rule 18 (Offline, no actions).
            if (state.hasFarEnd || state.peerMicOn) {
              return Transition(0);
            }
            return state.selfMicOn ? Transition(0) : Transition(18);
          }
          if (state.gwChannel) {
            // gwConnected is read only when gwChannel is set and before gwMicOn, so gwConnected overrides gwMicOn on this path.
            if (state.gwConnected) {
              // The gwConnected arm applies the same three-flag test as the
              // allActivePeerNormalHold arm and gives the same rule 18. gwMicOn and the hold flags
              // are ignored here.
              if (state.hasFarEnd || state.peerMicOn) {
                return Transition(0);
              }
              return state.selfMicOn ? Transition(0) : Transition(18);
            }
            if (state.gwMicOn) {
              if (state.hasFarEnd) {
                // Rule 16 is URing with HsReceived and PlayRung. It needs every hold flag clear
                // and both microphones off: the guard rejects peerMicOn, and the selfMicOn test
                // follows it.
                if (state.meConfHold || state.meTransferHold || state.peerConfHold || state.peerMicOn || state.peerTransferHold || state.selfHold) {
                  return Transition(0);
                }
                return state.selfMicOn ? Transition(0) : Transition(16);
              }
              if (state.peerMicOn) {
                return Transition(0);
              }
              return state.selfMicOn ? Transition(0) : Transition(18);
            }
            if (state.hasFarEnd) {
              // With gwMicOn clear, the same guard as the rule-16 arm gives rule 15 (Idle, no
              // actions) instead. For an otherwise identical input, gwMicOn therefore decides
              // between a ringing target and an idle one.
              if (state.meConfHold || state.meTransferHold || state.peerConfHold || state.peerMicOn || state.peerTransferHold || state.selfHold) {
                return Transition(0);
              }
              return state.selfMicOn ? Transition(0) : Transition(15);
            }
            if (state.peerMicOn) {
              return Transition(0);
            }
            return state.selfMicOn ? Transition(0) : Transition(18);
          }
          if (state.gwMicOn) {
            if (state.hasFarEnd || state.peerMicOn) {
              return Transition(0);
            }
            return state.selfMicOn ? Transition(0) : Transition(18);
          }
          if (state.hasFarEnd) {
            // With gwChannel and gwMicOn clear and hasFarEnd set, any me or peer conference or
            // transfer hold rejects first. peerMicOn set then gives 17 (PeerInitiated), and
            // peerMicOn clear gives 14 or 13 by selfMicOn. peerTransferHold or selfHold rejects in
            // either peerMicOn arm.
            if (state.meConfHold || state.meTransferHold || state.peerConfHold) {
              return Transition(0);
            }
            if (state.peerMicOn) {
              if (state.peerTransferHold || state.selfHold) {
                return Transition(0);
              }
              return state.selfMicOn ? Transition(0) : Transition(17);
            }
            if (state.peerTransferHold || state.selfHold) {
              return Transition(0);
            }
            // Only with allActivePeerNormalHold, gwChannel and gwMicOn clear and hasFarEnd set does selfMicOn true give a valid rule (14,
            // Initiated, which starts a call reference and creates the UCID). selfMicOn false gives rule
            // 13.
            return state.selfMicOn ? Transition(14) : Transition(13);
          }
          // Worked example: tag 7 with every flag clear reaches this test and gives rule 18.
          // Setting selfMicOn alone makes the input Invalid, and setting hasFarEnd alone gives
          // rule 13 from the arm above.
          if (state.peerMicOn) {
            return Transition(0);
          }
          return state.selfMicOn ? Transition(0) : Transition(18);

        // Tag 8 accepts mostly combinations where selfHold and selfMicOn are both true. With allActivePeerNormalHold set, gwChannel, gwMicOn and
        // hasFarEnd must all be set.
        case 8:
          if (state.allActivePeerNormalHold) {
            if (!state.gwChannel || !state.gwMicOn || !state.hasFarEnd) {
              return Transition(0);
            }
            if (state.inConfLeg1) {
              // inConfLeg1 set with allActivePeerNormalHold set gives rule 188, but only when peerConfHold and peerMicOn are both set.
              if (state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || !state.peerConfHold || !state.peerMicOn || state.peerTransferHold || !state.selfHold || !state.selfMicOn) {
                return Transition(0);
              }
              return Transition(188);
            }
            // With inConfLeg1 clear, this guard also rejects inConfLeg2 and isSupervisor, so with
            // allActivePeerNormalHold set, tag 8 has no inConfLeg2 or supervisor rule. The clear
            // branch maps those inputs to 196 and 177. Rule 119 is AllHold with an inherited click
            // handler. It needs peerConfHold clear, peerMicOn on, and selfHold and selfMicOn set.
            if (state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || state.peerConfHold || !state.peerMicOn || state.peerTransferHold || !state.selfHold || !state.selfMicOn) {
              return Transition(0);
            }
            return Transition(119);
          }
          if (state.gwChannel) {
            if (state.gwMicOn) {
              if (state.hasFarEnd) {
                if (state.inConfLeg1) {
                  // With allActivePeerNormalHold clear, inConfLeg1 needs peerConfHold set, the
                  // same requirement as rule 188 in the other branch. Here, though, peerMicOn may
                  // be off (rule 189), where rule 188 requires it on.
                  if (state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || !state.peerConfHold) {
                    return Transition(0);
                  }
                  // Both arms need peerTransferHold clear and selfHold and selfMicOn set. peerMicOn only chooses between rules 190
                  // and 189.
                  if (state.peerMicOn) {
                    if (state.peerTransferHold || !state.selfHold || !state.selfMicOn) {
                      return Transition(0);
                    }
                    return Transition(190);
                  }
                  if (state.peerTransferHold || !state.selfHold || !state.selfMicOn) {
                    return Transition(0);
                  }
                  return Transition(189);
                }
                if (state.inConfLeg2) {
                  if (state.isSupervisor) {
                    // The supervisor arm gives rule 177 (IHold with HsStop, fifth value 2) and
                    // rejects peerConfHold. The non-supervisor arm below gives 196 (IHold, fifth
                    // value 4) and never reads peerConfHold. So inConfLeg2 with peerConfHold set
                    // is accepted only without isSupervisor.
                    if (state.meConfHold || state.meTransferHold || state.peerConfHold || !state.peerMicOn || state.peerTransferHold || !state.selfHold || !state.selfMicOn) {
                      return Transition(0);
                    }
                    return Transition(177);
                  }
                  if (state.meConfHold || state.meTransferHold || !state.peerMicOn || state.peerTransferHold || !state.selfHold || !state.selfMicOn) {
                    return Transition(0);
                  }
                  return Transition(196);
                }
                if (state.isSupervisor || state.meConfHold || state.meTransferHold) {
                  return Transition(0);
                }
                // With peerMicOn set and selfHold clear, rules 121, 118 and 117 follow. selfMicOn true gives 121
                // whether or not peerConfHold is set; selfMicOn false uses peerConfHold to pick 118 or 117.
                if (state.peerMicOn) {
                  if (state.peerTransferHold) {
                    return Transition(0);
                  }
                  if (state.selfHold) {
                    return state.selfMicOn ? Transition(116) : Transition(0);
                  }
                  if (state.peerConfHold) {
                    return state.selfMicOn ? Transition(121) : Transition(118);
                  }
                  return state.selfMicOn ? Transition(121) : Transition(117);
                }
                // With peerMicOn clear, only the held pattern is accepted: selfHold and selfMicOn
                // set, with peerConfHold and peerTransferHold clear, gives rule 120 (AllHold,
                // standard click handler). Rule 119 in the other branch has the same target but an
                // inherited click handler, and it needs peerMicOn on.
                if (state.peerConfHold || state.peerTransferHold || !state.selfHold || !state.selfMicOn) {
                  return Transition(0);
                }
                return Transition(120);
              }
              // Unlike tags 1 to 6, the fall-through guard here does not test meConfHold, meTransferHold, peerMicOn or peerTransferHold, so
              // those flags are ignored on these paths.
              if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.peerConfHold || !state.selfHold || !state.selfMicOn) {
                return Transition(0);
              }
              return Transition(123);
            }
            if (state.hasFarEnd || state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.peerConfHold || !state.selfHold || !state.selfMicOn) {
              return Transition(0);
            }
            return Transition(123);
          }
          if (state.gwMicOn) {
            if (state.hasFarEnd || state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.peerConfHold || !state.selfHold || !state.selfMicOn) {
              return Transition(0);
            }
            return Transition(123);
          }
          if (state.hasFarEnd) {
            // Unlike the other fall-through guards in tag 8, this one requires peerMicOn on and
            // rejects meConfHold, meTransferHold and peerTransferHold, yet never reads
            // peerConfHold. So hasFarEnd with peerConfHold, peerMicOn, selfHold and selfMicOn set
            // gives 122. The same input without hasFarEnd is rejected by the rule-123 guard
            // because of peerConfHold.
            if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || !state.peerMicOn || state.peerTransferHold || !state.selfHold || !state.selfMicOn) {
              return Transition(0);
            }
            return Transition(122);
          }
          // Worked example: tag 8 with selfHold, selfMicOn and meTransferHold set and every other
          // flag clear reaches this guard, which does not read meTransferHold. It gives rule 123:
          // Offline with AutoDrop, HsStop and a UCID clear. Clearing selfHold makes the input
          // Invalid.
          if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.peerConfHold || !state.selfHold || !state.selfMicOn) {
            return Transition(0);
          }
          return Transition(123);

        // Tag 9 reads only gwChannel, gwMicOn, hasFarEnd, peerMicOn and selfMicOn. All other preconditions have no effect on its
        // result.
        case 9:
          if (state.gwChannel) {
            if (state.gwMicOn) {
              // With gwChannel and gwMicOn set, hasFarEnd is rejected. Under tag 9, hasFarEnd is
              // accepted only when gwMicOn is clear: with gwChannel set it gives 21, and with
              // gwChannel clear it reaches the four-way split further down.
              if (state.hasFarEnd || state.peerMicOn || !state.selfMicOn) {
                return Transition(0);
              }
              return Transition(25);
            }
            // Rule 21 is PreRing with a PlayRing ring action, the only tag-9 rule with a ring
            // action. It needs gwChannel set, gwMicOn clear, hasFarEnd set, peerMicOn off and
            // selfMicOn on.
            if (state.hasFarEnd) {
              if (state.peerMicOn || !state.selfMicOn) {
                return Transition(0);
              }
              return Transition(21);
            }
            if (state.peerMicOn || !state.selfMicOn) {
              return Transition(0);
            }
            return Transition(25);
          }
          if (state.gwMicOn) {
            if (state.hasFarEnd || state.peerMicOn || !state.selfMicOn) {
              return Transition(0);
            }
            return Transition(25);
          }
          // This is the only place under tag 9 that accepts peerMicOn set or selfMicOn false. Here all four
          // combinations map to rules 22, 23, 20 and 24.
          if (state.hasFarEnd) {
            if (state.peerMicOn) {
              // Rules 23 and 24 build identical changes (Initiated, no actions, inherited click
              // handler) and differ only in rule number. Rule 22 is PeerInitiated, and rule 20 is
              // Idle with an IncompleteRelease stop that clears the UCID.
              return state.selfMicOn ? Transition(23) : Transition(22);
            }
            return state.selfMicOn ? Transition(24) : Transition(20);
          }
          // Worked example: tag 9 with every flag clear fails on selfMicOn and is Invalid.
          // selfMicOn alone gives rule 25: Offline with AutoDrop, HsStop and an IncompleteRelease
          // stop that clears the UCID. Adding hasFarEnd gives 24 from the four-way split above.
          if (state.peerMicOn || !state.selfMicOn) {
            return Transition(0);
          }
          return Transition(25);

        // Tag 11 reads allActivePeerNormalHold, inConfLeg1, inConfLeg2 and isSupervisor only on the single path that leads to rule 176.
        case 11:
          // Every accepted tag-11 rule needs selfMicOn on except 53. Rule 53 is reached with
          // gwChannel, gwMicOn and hasFarEnd set, gwConnected clear and both microphones off.
          // Outside the rule-176 path, no conference, supervisor, allActivePeerNormalHold or me or
          // peer hold flag is read.
          if (state.gwChannel) {
            if (state.gwConnected) {
              if (state.gwMicOn) {
                if (state.hasFarEnd) {
                  if (state.peerMicOn) {
                    // Rule 176 needs an exact pattern: inConfLeg2 and isSupervisor set, allActivePeerNormalHold and inConfLeg1 clear, selfMicOn set. It
                    // is the only rule whose ring list has two entries, played in array order.
                    if (state.allActivePeerNormalHold || state.inConfLeg1 || !state.inConfLeg2 || !state.isSupervisor || state.meConfHold || state.meTransferHold || state.peerConfHold || state.peerTransferHold || state.selfHold || !state.selfMicOn) {
                      return Transition(0);
                    }
                    return Transition(176);
                  }
                  // With gwChannel, gwConnected, gwMicOn and hasFarEnd set and peerMicOn off, rule
                  // 54 reads only selfHold and selfMicOn. For example, isSupervisor and meConfHold
                  // set, with selfHold clear and selfMicOn on, still give 54: AllBusy with the
                  // three Can actions and a Connect event.
                  if (state.selfHold || !state.selfMicOn) {
                    return Transition(0);
                  }
                  return Transition(54);
                }
                if (state.peerMicOn || !state.selfMicOn) {
                  return Transition(0);
                }
                return Transition(56);
              }
              if (state.hasFarEnd || state.peerMicOn || !state.selfMicOn) {
                return Transition(0);
              }
              return Transition(56);
            }
            if (state.gwMicOn) {
              // With gwConnected clear and gwMicOn and hasFarEnd set, peerMicOn set with selfMicOn clear is rejected. The other three
              // combinations map to rules 52, 51 and 53.
              if (state.hasFarEnd) {
                if (state.peerMicOn) {
                  return state.selfMicOn ? Transition(52) : Transition(0);
                }
                // Worked example: gwChannel, gwMicOn and hasFarEnd set, with gwConnected and both
                // microphones clear, gives rule 53 (URing with HsStop and an IncompleteRelease
                // stop). Setting selfMicOn gives 51 (IRing), and setting both microphones gives 52
                // (GRing with a Barge event).
                return state.selfMicOn ? Transition(51) : Transition(53);
              }
              if (state.peerMicOn || !state.selfMicOn) {
                return Transition(0);
              }
              return Transition(56);
            }
            if (state.hasFarEnd || state.peerMicOn || !state.selfMicOn) {
              return Transition(0);
            }
            return Transition(56);
          }
          if (state.gwMicOn) {
            if (state.hasFarEnd || state.peerMicOn || !state.selfMicOn) {
              return Transition(0);
            }
            return Transition(56);
          }
          // hasFarEnd alone among gwChannel, gwMicOn and hasFarEnd gives rule 55, Initiated with
          // DisplayError, AutoDrop and HsStop. Every other fall-through in this tag gives 56.
          if (state.hasFarEnd) {
            if (state.peerMicOn || !state.selfMicOn) {
              return Transition(0);
            }
            return Transition(55);
          }
          if (state.peerMicOn || !state.selfMicOn) {
            return Transition(0);
          }
          return Transition(56);

        // Tag 12 mirrors tag 6 in shape, with meTransferHold taking the role that meConfHold plays there. Its
        // fall-through guards require meTransferHold set.
        case 12:
          if (state.gwChannel) {
            if (state.gwMicOn) {
              if (state.hasFarEnd) {
                // As in tag 6, inConfLeg1 needs isSupervisor set, but here meTransferHold must be
                // set and meConfHold clear. The result is rule 173, ITransferHold with fifth value
                // 1.
                if (state.inConfLeg1) {
                  if (state.inConfLeg2 || !state.isSupervisor || state.meConfHold || !state.meTransferHold || state.peerConfHold || state.peerTransferHold || state.selfHold || !state.selfMicOn) {
                    return Transition(0);
                  }
                  return Transition(173);
                }
                // Tag 6 maps inConfLeg2 to rule 180, but tag 12 rejects it here. meConfHold set is
                // also rejected on this path.
                if (state.inConfLeg2 || state.isSupervisor || state.meConfHold) {
                  return Transition(0);
                }
                if (state.meTransferHold) {
                  // Rule 132 (ITransferHold) never reads peerMicOn. meTransferHold with selfMicOn
                  // set, and peerConfHold, peerTransferHold and selfHold clear, gives 132 with the
                  // peer microphone on or off.
                  if (state.peerConfHold || state.peerTransferHold || state.selfHold || !state.selfMicOn) {
                    return Transition(0);
                  }
                  return Transition(132);
                }
                // With allActivePeerNormalHold set, peerMicOn clear and selfMicOn true gives rule 136; with allActivePeerNormalHold clear, the same case
                // splits on selfHold into rules 134 and 136.
                if (state.allActivePeerNormalHold) {
                  if (state.peerConfHold) {
                    return Transition(0);
                  }
                  if (state.peerMicOn) {
                    if (state.peerTransferHold) {
                      return Transition(0);
                    }
                    if (state.selfHold) {
                      return state.selfMicOn ? Transition(135) : Transition(0);
                    }
                    return state.selfMicOn ? Transition(136) : Transition(139);
                  }
                  // With allActivePeerNormalHold set and peerMicOn off, only selfMicOn set with
                  // selfHold clear is accepted. That is rule 136: AllBusy with the three Can
                  // actions, starting a TranHold call reference.
                  if (state.peerTransferHold || state.selfHold || !state.selfMicOn) {
                    return Transition(0);
                  }
                  return Transition(136);
                }
                if (state.peerConfHold) {
                  return Transition(0);
                }
                if (state.peerMicOn) {
                  if (state.peerTransferHold) {
                    return Transition(0);
                  }
                  if (state.selfHold) {
                    return state.selfMicOn ? Transition(133) : Transition(0);
                  }
                  return state.selfMicOn ? Transition(136) : Transition(138);
                }
                if (state.peerTransferHold) {
                  return Transition(0);
                }
                // With allActivePeerNormalHold clear and peerMicOn off, selfHold with selfMicOn
                // gives 134 (AllHold), selfMicOn alone gives 136, and neither gives 137 (URing
                // with a disabled click handler).
                if (state.selfHold) {
                  return state.selfMicOn ? Transition(134) : Transition(0);
                }
                return state.selfMicOn ? Transition(136) : Transition(137);
              }
              if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || !state.meTransferHold || state.peerConfHold || state.peerTransferHold || state.selfHold || !state.selfMicOn) {
                return Transition(0);
              }
              return Transition(141);
            }
            if (state.hasFarEnd || state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || !state.meTransferHold || state.peerConfHold || state.peerTransferHold || state.selfHold || !state.selfMicOn) {
              return Transition(0);
            }
            return Transition(141);
          }
          if (state.gwMicOn) {
            if (state.hasFarEnd || state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || !state.meTransferHold || state.peerConfHold || state.peerTransferHold || state.selfHold || !state.selfMicOn) {
              return Transition(0);
            }
            return Transition(141);
          }
          if (state.hasFarEnd) {
            if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || !state.meTransferHold || state.peerConfHold || state.peerTransferHold || state.selfHold || !state.selfMicOn) {
              return Transition(0);
            }
            return Transition(140);
          }
          // Worked example: tag 12 with only meTransferHold and selfMicOn set gives rule 141
          // (Offline with AutoDrop, HsStop and a UCID clear). Adding hasFarEnd gives 140
          // (Initiated). Without meTransferHold, every fall-through input is Invalid.
          if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || !state.meTransferHold || state.peerConfHold || state.peerTransferHold || state.selfHold || !state.selfMicOn) {
            return Transition(0);
          }
          return Transition(141);

        // Tag 13 is the densest tag. Under it, every accepted rule needs selfMicOn false except the
        // isSupervisor-based rule-11 leaves, which never read selfMicOn.
        case 13:
          if (state.allActivePeerNormalHold) {
            if (state.gwChannel) {
              if (state.gwMicOn) {
                if (state.hasFarEnd) {
                  // With allActivePeerNormalHold set, the hasFarEnd sub-tree accepts one pattern
                  // per conference state: peerMicOn on, every hold clear, no supervisor and
                  // selfMicOn off. That gives 184 with inConfLeg1, 194 with inConfLeg2 and 2 with
                  // neither. inConfLeg1 and inConfLeg2 both set is rejected by the inConfLeg1
                  // guard.
                  if (state.inConfLeg1) {
                    if (state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || state.peerConfHold || !state.peerMicOn || state.peerTransferHold || state.selfHold) {
                      return Transition(0);
                    }
                    return state.selfMicOn ? Transition(0) : Transition(184);
                  }
                  if (state.inConfLeg2) {
                    if (state.isSupervisor || state.meConfHold || state.meTransferHold || state.peerConfHold || !state.peerMicOn || state.peerTransferHold || state.selfHold) {
                      return Transition(0);
                    }
                    return state.selfMicOn ? Transition(0) : Transition(194);
                  }
                  // Worked example: tag 13 with allActivePeerNormalHold, gwChannel, gwMicOn,
                  // hasFarEnd and peerMicOn set and everything else clear gives rule 2 (AllHeld
                  // with HsStart). Setting selfMicOn makes the input Invalid.
                  if (state.isSupervisor || state.meConfHold || state.meTransferHold || state.peerConfHold || !state.peerMicOn || state.peerTransferHold || state.selfHold) {
                    return Transition(0);
                  }
                  return state.selfMicOn ? Transition(0) : Transition(2);
                }
                if (state.inConfLeg1 || state.inConfLeg2) {
                  return Transition(0);
                }
                // isSupervisor alone decides here: when it is set the input is rejected, otherwise rule 11
                // applies. No flag after isSupervisor is checked, so peerMicOn, selfHold and selfMicOn have no effect on this
                // result.
                return state.isSupervisor ? Transition(0) : Transition(11);
              }
              if (state.hasFarEnd || state.inConfLeg1 || state.inConfLeg2) {
                return Transition(0);
              }
              return state.isSupervisor ? Transition(0) : Transition(11);
            }
            if (state.hasFarEnd || state.inConfLeg1 || state.inConfLeg2) {
              return Transition(0);
            }
            return state.isSupervisor ? Transition(0) : Transition(11);
          }
          if (state.gwChannel) {
            if (state.gwMicOn) {
              if (state.hasFarEnd) {
                if (state.inConfLeg1) {
                  if (state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold) {
                    return Transition(0);
                  }
                  // The inConfLeg1 arm and the inConfLeg2 arm below have the same shape.
                  // peerConfHold picks UConferenceHold (183 or 193) over UBusy (182 or 192), all
                  // with HsStart and all needing peerMicOn on. The inConfLeg1 rules carry fifth
                  // value 3 and the inConfLeg2 rules fifth value 4.
                  if (state.peerConfHold) {
                    if (!state.peerMicOn || state.peerTransferHold || state.selfHold) {
                      return Transition(0);
                    }
                    return state.selfMicOn ? Transition(0) : Transition(183);
                  }
                  if (!state.peerMicOn || state.peerTransferHold || state.selfHold) {
                    return Transition(0);
                  }
                  return state.selfMicOn ? Transition(0) : Transition(182);
                }
                if (state.inConfLeg2) {
                  if (state.isSupervisor || state.meConfHold || state.meTransferHold) {
                    return Transition(0);
                  }
                  if (state.peerConfHold) {
                    if (!state.peerMicOn || state.peerTransferHold || state.selfHold) {
                      return Transition(0);
                    }
                    return state.selfMicOn ? Transition(0) : Transition(193);
                  }
                  if (!state.peerMicOn || state.peerTransferHold || state.selfHold) {
                    return Transition(0);
                  }
                  return state.selfMicOn ? Transition(0) : Transition(192);
                }
                if (state.isSupervisor || state.meConfHold || state.meTransferHold) {
                  return Transition(0);
                }
                // With no conference leg, peerConfHold with peerMicOn on gives rule 3. It builds
                // the same UConferenceHold target with HsStart and a disabled click handler as 183
                // and 193, but with fifth value 0.
                if (state.peerConfHold) {
                  if (!state.peerMicOn || state.peerTransferHold || state.selfHold) {
                    return Transition(0);
                  }
                  return state.selfMicOn ? Transition(0) : Transition(3);
                }
                if (state.peerMicOn) {
                  if (state.peerTransferHold) {
                    if (state.selfHold) {
                      return Transition(0);
                    }
                    return state.selfMicOn ? Transition(0) : Transition(4);
                  }
                  // gwConnected is read only deep inside this path. It picks rule 9 over rule 8 and, just
                  // below, rejects the peerMicOn-clear case before rule 10.
                  if (state.gwConnected) {
                    if (state.selfHold) {
                      return Transition(0);
                    }
                    return state.selfMicOn ? Transition(0) : Transition(9);
                  }
                  if (state.selfHold) {
                    return Transition(0);
                  }
                  return state.selfMicOn ? Transition(0) : Transition(8);
                }
                // With peerMicOn off, gwConnected set is rejected. Rule 10 (URing with HsReceived
                // and a PlayRung ring action) therefore needs gwConnected, peerTransferHold,
                // selfHold and selfMicOn all clear.
                if (state.gwConnected || state.peerTransferHold || state.selfHold) {
                  return Transition(0);
                }
                return state.selfMicOn ? Transition(0) : Transition(10);
              }
              if (state.inConfLeg1 || state.inConfLeg2) {
                return Transition(0);
              }
              return state.isSupervisor ? Transition(0) : Transition(11);
            }
            // gwChannel set, gwMicOn clear and hasFarEnd set gives rule 7 (PeerPreRing), under a
            // guard that needs peerMicOn on and every conference, supervisor and hold flag clear.
            if (state.hasFarEnd) {
              if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || state.peerConfHold || !state.peerMicOn || state.peerTransferHold || state.selfHold) {
                return Transition(0);
              }
              return state.selfMicOn ? Transition(0) : Transition(7);
            }
            if (state.inConfLeg1 || state.inConfLeg2) {
              return Transition(0);
            }
            return state.isSupervisor ? Transition(0) : Transition(11);
          }
          if (state.gwMicOn) {
            if (state.hasFarEnd || state.inConfLeg1 || state.inConfLeg2) {
              return Transition(0);
            }
            return state.isSupervisor ? Transition(0) : Transition(11);
          }
          // With gwChannel and gwMicOn clear and hasFarEnd set, peerMicOn chooses between 6
          // (PeerInitiated) and 5 (Idle). Each needs peerTransferHold, selfHold and selfMicOn
          // clear.
          if (state.hasFarEnd) {
            if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || state.peerConfHold) {
              return Transition(0);
            }
            if (state.peerMicOn) {
              if (state.peerTransferHold || state.selfHold) {
                return Transition(0);
              }
              return state.selfMicOn ? Transition(0) : Transition(6);
            }
            if (state.peerTransferHold || state.selfHold) {
              return Transition(0);
            }
            return state.selfMicOn ? Transition(0) : Transition(5);
          }
          // Worked example: tag 13 with every flag clear falls through every arm to this test and
          // gives rule 11 (Offline, no actions). Setting isSupervisor makes the input Invalid, and
          // inConfLeg1 or inConfLeg2 set is rejected just before.
          if (state.inConfLeg1 || state.inConfLeg2) {
            return Transition(0);
          }
          return state.isSupervisor ? Transition(0) : Transition(11);

        // Tag 14 reads only gwChannel, gwMicOn, hasFarEnd, peerMicOn and selfMicOn. Apart from rule 30, every accepted rule needs
        // selfMicOn false.
        case 14:
          if (state.gwChannel) {
            if (state.gwMicOn) {
              // With gwChannel and gwMicOn set, hasFarEnd is rejected, and peerMicOn on with
              // selfMicOn off gives rule 31 (Offline with HsStop and a UCID clear). The same
              // two-microphone pattern gives 31 on every fall-through path of this tag.
              if (state.hasFarEnd || !state.peerMicOn) {
                return Transition(0);
              }
              return state.selfMicOn ? Transition(0) : Transition(31);
            }
            if (state.hasFarEnd) {
              // gwChannel set with gwMicOn clear and hasFarEnd set gives 29 (PeerPreRing) instead,
              // under the same pattern of peerMicOn on and selfMicOn off.
              if (!state.peerMicOn) {
                return Transition(0);
              }
              return state.selfMicOn ? Transition(0) : Transition(29);
            }
            if (!state.peerMicOn) {
              return Transition(0);
            }
            return state.selfMicOn ? Transition(0) : Transition(31);
          }
          if (state.gwMicOn) {
            if (state.hasFarEnd || !state.peerMicOn) {
              return Transition(0);
            }
            return state.selfMicOn ? Transition(0) : Transition(31);
          }
          if (state.hasFarEnd) {
            // The only tag-14 leaf that accepts selfMicOn true is rule 30: peerMicOn set gives 30 or 27, and peerMicOn
            // clear gives 28 only when selfMicOn is false.
            if (state.peerMicOn) {
              return state.selfMicOn ? Transition(30) : Transition(27);
            }
            // Worked example: tag 14 with only hasFarEnd set gives rule 28 (Idle with a UCID
            // clear). Adding peerMicOn gives 27 (PeerInitiated), and adding selfMicOn as well
            // gives 30 (Initiated with AutoDrop).
            return state.selfMicOn ? Transition(0) : Transition(28);
          }
          if (!state.peerMicOn) {
            return Transition(0);
          }
          return state.selfMicOn ? Transition(0) : Transition(31);

        // Tag 15 checks allActivePeerNormalHold first, so allActivePeerNormalHold set ignores gwChannel, gwMicOn and gwConnected entirely.
        case 15:
          // Every accepted tag-15 rule needs selfMicOn off. With allActivePeerNormalHold set, no
          // hold flag is read. peerMicOn on, with hasFarEnd and the conference and supervisor
          // flags clear, gives rule 49 (Offline, no actions, UCID clear).
          if (state.allActivePeerNormalHold) {
            if (state.hasFarEnd || state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || !state.peerMicOn) {
              return Transition(0);
            }
            return state.selfMicOn ? Transition(0) : Transition(49);
          }
          if (state.gwChannel) {
            if (state.gwMicOn) {
              // With gwChannel and gwMicOn set, gwConnected picks between rule 43 and rule 47 for the hasFarEnd-and-peerMicOn case.
              // Both share rule 48 when peerMicOn is clear.
              if (state.gwConnected) {
                if (state.hasFarEnd) {
                  // The four hasFarEnd arms of tag 15 share one shape and differ only in their
                  // rules. With peerMicOn on they give 43 (gwMicOn and gwConnected set), 47
                  // (gwMicOn set, gwConnected clear), 42 (gwChannel set, gwMicOn clear) and 46
                  // (gwChannel clear). With peerMicOn off they give 48, 48, 45 and 44. gwChannel
                  // clear with gwMicOn and hasFarEnd set is Invalid.
                  if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || state.peerConfHold) {
                    return Transition(0);
                  }
                  if (state.peerMicOn) {
                    if (state.peerTransferHold || state.selfHold) {
                      return Transition(0);
                    }
                    return state.selfMicOn ? Transition(0) : Transition(43);
                  }
                  if (state.peerTransferHold || state.selfHold) {
                    return Transition(0);
                  }
                  return state.selfMicOn ? Transition(0) : Transition(48);
                }
                // This fall-through guard needs peerMicOn on and no conference or supervisor flag,
                // but reads no hold flag. Rule 49 therefore accepts any combination of meConfHold,
                // meTransferHold, peerConfHold, peerTransferHold and selfHold.
                if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || !state.peerMicOn) {
                  return Transition(0);
                }
                return state.selfMicOn ? Transition(0) : Transition(49);
              }
              if (state.hasFarEnd) {
                if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || state.peerConfHold) {
                  return Transition(0);
                }
                if (state.peerMicOn) {
                  if (state.peerTransferHold || state.selfHold) {
                    return Transition(0);
                  }
                  return state.selfMicOn ? Transition(0) : Transition(47);
                }
                if (state.peerTransferHold || state.selfHold) {
                  return Transition(0);
                }
                return state.selfMicOn ? Transition(0) : Transition(48);
              }
              if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || !state.peerMicOn) {
                return Transition(0);
              }
              return state.selfMicOn ? Transition(0) : Transition(49);
            }
            if (state.hasFarEnd) {
              if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || state.peerConfHold) {
                return Transition(0);
              }
              if (state.peerMicOn) {
                if (state.peerTransferHold || state.selfHold) {
                  return Transition(0);
                }
                return state.selfMicOn ? Transition(0) : Transition(42);
              }
              if (state.peerTransferHold || state.selfHold) {
                return Transition(0);
              }
              return state.selfMicOn ? Transition(0) : Transition(45);
            }
            if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || !state.peerMicOn) {
              return Transition(0);
            }
            return state.selfMicOn ? Transition(0) : Transition(49);
          }
          if (state.gwMicOn) {
            if (state.hasFarEnd || state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || !state.peerMicOn) {
              return Transition(0);
            }
            return state.selfMicOn ? Transition(0) : Transition(49);
          }
          if (state.hasFarEnd) {
            if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || state.peerConfHold) {
              return Transition(0);
            }
            if (state.peerMicOn) {
              if (state.peerTransferHold || state.selfHold) {
                return Transition(0);
              }
              return state.selfMicOn ? Transition(0) : Transition(46);
            }
            if (state.peerTransferHold || state.selfHold) {
              return Transition(0);
            }
            return state.selfMicOn ? Transition(0) : Transition(44);
          }
          // Worked example: tag 15 with only peerMicOn set gives rule 49. Adding hasFarEnd gives
          // 46 (PeerInitiated). With hasFarEnd set and peerMicOn clear instead, the result is 44
          // (Idle with a disabled click handler).
          if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || !state.peerMicOn) {
            return Transition(0);
          }
          return state.selfMicOn ? Transition(0) : Transition(49);

        // Tag 16 follows the same layout as tag 15. It differs in the rules returned and in
        // requiring peerMicOn on the gwConnected-set hasFarEnd path.
        case 16:
          if (state.allActivePeerNormalHold) {
            if (state.hasFarEnd || state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || !state.peerMicOn) {
              return Transition(0);
            }
            return state.selfMicOn ? Transition(0) : Transition(70);
          }
          if (state.gwChannel) {
            if (state.gwConnected) {
              if (state.gwMicOn) {
                if (state.hasFarEnd) {
                  // With gwConnected set, the hasFarEnd arm accepts only peerMicOn on with every
                  // hold clear and selfMicOn off, giving 68 (UBusy). Tag 15 has rule 48 for
                  // peerMicOn off here; tag 16 has no such outcome.
                  if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || state.peerConfHold || !state.peerMicOn || state.peerTransferHold || state.selfHold) {
                    return Transition(0);
                  }
                  return state.selfMicOn ? Transition(0) : Transition(68);
                }
                if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || !state.peerMicOn) {
                  return Transition(0);
                }
                return state.selfMicOn ? Transition(0) : Transition(70);
              }
              if (state.hasFarEnd || state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || !state.peerMicOn) {
                return Transition(0);
              }
              return state.selfMicOn ? Transition(0) : Transition(70);
            }
            if (state.gwMicOn) {
              if (state.hasFarEnd) {
                if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || state.peerConfHold) {
                  return Transition(0);
                }
                if (state.peerMicOn) {
                  if (state.peerTransferHold || state.selfHold) {
                    return Transition(0);
                  }
                  // This is the one tag-16 leaf that accepts selfMicOn true: it gives rule 66, which
                  // starts a call reference.
                  return state.selfMicOn ? Transition(66) : Transition(65);
                }
                // With gwConnected clear and peerMicOn off, rule 67 (URing with HsStop) needs
                // selfMicOn off. Together with the arm above, this sub-tree gives 66, 65 or 67.
                if (state.peerTransferHold || state.selfHold) {
                  return Transition(0);
                }
                return state.selfMicOn ? Transition(0) : Transition(67);
              }
              if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || !state.peerMicOn) {
                return Transition(0);
              }
              return state.selfMicOn ? Transition(0) : Transition(70);
            }
            // With gwChannel set and gwMicOn clear, hasFarEnd is rejected whatever gwConnected is.
            // That combination is always Invalid under tag 16, whereas tag 15 maps it to 42 or 45.
            if (state.hasFarEnd || state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || !state.peerMicOn) {
              return Transition(0);
            }
            return state.selfMicOn ? Transition(0) : Transition(70);
          }
          if (state.gwMicOn) {
            if (state.hasFarEnd || state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || !state.peerMicOn) {
              return Transition(0);
            }
            return state.selfMicOn ? Transition(0) : Transition(70);
          }
          if (state.hasFarEnd) {
            // hasFarEnd alone among gwChannel, gwMicOn and hasFarEnd gives rule 69 (PeerInitiated
            // with HsStop), under a guard that needs peerMicOn on and every hold clear.
            if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || state.peerConfHold || !state.peerMicOn || state.peerTransferHold || state.selfHold) {
              return Transition(0);
            }
            return state.selfMicOn ? Transition(0) : Transition(69);
          }
          // Worked example: tag 16 with only peerMicOn set gives rule 70 (Offline with HsStop and
          // a UCID clear). gwConnected is read only inside the gwChannel arm, so also setting
          // gwConnected still gives 70.
          if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || !state.peerMicOn) {
            return Transition(0);
          }
          return state.selfMicOn ? Transition(0) : Transition(70);

        // With allActivePeerNormalHold set, tag 17 accepts the hasFarEnd path only when selfMicOn is false, and the fall-through
        // paths only when selfMicOn is true.
        case 17:
          // No tag-17 guard accepts peerMicOn on, and every accepted path rejects inConfLeg1,
          // inConfLeg2 and isSupervisor. Under this tag, any input with the peer microphone on or
          // any conference or supervisor flag set is Invalid.
          if (state.allActivePeerNormalHold) {
            if (state.gwChannel) {
              if (state.gwMicOn) {
                if (state.hasFarEnd) {
                  // With allActivePeerNormalHold, gwChannel, gwMicOn and hasFarEnd set, this guard
                  // never reads peerConfHold or peerTransferHold. Rule 39 (URing with StopRing,
                  // inherited click handler) accepts them either way, as long as selfMicOn is off.
                  if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || state.peerMicOn || state.selfHold) {
                    return Transition(0);
                  }
                  return state.selfMicOn ? Transition(0) : Transition(39);
                }
                if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.peerMicOn || !state.selfMicOn) {
                  return Transition(0);
                }
                return Transition(40);
              }
              if (state.hasFarEnd || state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.peerMicOn || !state.selfMicOn) {
                return Transition(0);
              }
              return Transition(40);
            }
            // With allActivePeerNormalHold set and gwChannel clear, hasFarEnd is rejected. In this
            // branch, hasFarEnd is accepted only under gwChannel and gwMicOn.
            if (state.hasFarEnd || state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.peerMicOn || !state.selfMicOn) {
              return Transition(0);
            }
            return Transition(40);
          }
          if (state.gwChannel) {
            if (state.gwMicOn) {
              // The gwConnected-set and gwConnected-clear arms are identical except for the final selfMicOn-true rule (34
              // versus 38).
              if (state.gwConnected) {
                if (state.hasFarEnd) {
                  if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold) {
                    return Transition(0);
                  }
                  if (state.peerConfHold) {
                    // peerConfHold set leads to rule 39 and never reads peerTransferHold. So
                    // peerConfHold and peerTransferHold both set, with selfHold and both
                    // microphones off, still gives 39.
                    if (state.peerMicOn || state.selfHold) {
                      return Transition(0);
                    }
                    return state.selfMicOn ? Transition(0) : Transition(39);
                  }
                  if (state.peerMicOn) {
                    return Transition(0);
                  }
                  if (state.peerTransferHold) {
                    if (state.selfHold) {
                      return Transition(0);
                    }
                    return state.selfMicOn ? Transition(0) : Transition(39);
                  }
                  if (state.selfHold) {
                    return Transition(0);
                  }
                  return state.selfMicOn ? Transition(34) : Transition(39);
                }
                if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.peerMicOn || !state.selfMicOn) {
                  return Transition(0);
                }
                return Transition(40);
              }
              if (state.hasFarEnd) {
                if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold) {
                  return Transition(0);
                }
                if (state.peerConfHold) {
                  if (state.peerMicOn || state.selfHold) {
                    return Transition(0);
                  }
                  return state.selfMicOn ? Transition(0) : Transition(39);
                }
                if (state.peerMicOn) {
                  return Transition(0);
                }
                if (state.peerTransferHold) {
                  if (state.selfHold) {
                    return Transition(0);
                  }
                  return state.selfMicOn ? Transition(0) : Transition(39);
                }
                if (state.selfHold) {
                  return Transition(0);
                }
                return state.selfMicOn ? Transition(38) : Transition(39);
              }
              if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.peerMicOn || !state.selfMicOn) {
                return Transition(0);
              }
              return Transition(40);
            }
            if (state.hasFarEnd) {
              // gwChannel set with gwMicOn clear and hasFarEnd set needs peerMicOn off and every
              // hold clear, and gwConnected is not read. selfMicOn on then gives 33 (PreRing), and
              // selfMicOn off gives 36 (URing with StopRing and an IncompleteRelease stop).
              if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || state.peerConfHold || state.peerMicOn || state.peerTransferHold || state.selfHold) {
                return Transition(0);
              }
              return state.selfMicOn ? Transition(33) : Transition(36);
            }
            if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.peerMicOn || !state.selfMicOn) {
              return Transition(0);
            }
            return Transition(40);
          }
          if (state.gwMicOn) {
            if (state.hasFarEnd || state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.peerMicOn || !state.selfMicOn) {
              return Transition(0);
            }
            return Transition(40);
          }
          if (state.hasFarEnd) {
            // With gwChannel and gwMicOn clear, the same guard gives 37 or 35. Rule 37 is
            // Initiated with DisplayError, AutoDrop, HsStop and StopRing; rule 35 is Idle with
            // HsStop and an AutoRelease stop.
            if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || state.peerConfHold || state.peerMicOn || state.peerTransferHold || state.selfHold) {
              return Transition(0);
            }
            return state.selfMicOn ? Transition(37) : Transition(35);
          }
          // Worked example: tag 17 with only selfMicOn set gives rule 40 (Offline with AutoDrop,
          // HsStop and StopRing). With every flag clear the input is Invalid, because this guard
          // needs selfMicOn on.
          if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.peerMicOn || !state.selfMicOn) {
            return Transition(0);
          }
          return Transition(40);

        // Under tag 18, every accepted rule except 98 needs selfMicOn false.
        case 18:
          if (state.allActivePeerNormalHold) {
            if (state.gwChannel) {
              if (state.gwMicOn) {
                if (state.hasFarEnd) {
                  // With allActivePeerNormalHold set, the hasFarEnd arm needs peerMicOn on, every
                  // conference, supervisor and hold flag clear, and selfMicOn off, and gives 99
                  // (AllHeld). Every other input in this branch goes to 104 or Invalid.
                  if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || state.peerConfHold || !state.peerMicOn || state.peerTransferHold || state.selfHold) {
                    return Transition(0);
                  }
                  return state.selfMicOn ? Transition(0) : Transition(99);
                }
                if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || !state.peerMicOn) {
                  return Transition(0);
                }
                return state.selfMicOn ? Transition(0) : Transition(104);
              }
              if (state.hasFarEnd || state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || !state.peerMicOn) {
                return Transition(0);
              }
              return state.selfMicOn ? Transition(0) : Transition(104);
            }
            if (state.hasFarEnd || state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || !state.peerMicOn) {
              return Transition(0);
            }
            return state.selfMicOn ? Transition(0) : Transition(104);
          }
          if (state.gwChannel) {
            if (state.gwMicOn) {
              if (state.hasFarEnd) {
                // inConfLeg1 set and isSupervisor set are Invalid throughout tag 18, since every
                // guard in this tag rejects them. inConfLeg2 is accepted only on the next arm, as
                // rule 198 (UBusy, fifth value 4).
                if (state.inConfLeg1) {
                  return Transition(0);
                }
                if (state.inConfLeg2) {
                  if (state.isSupervisor || state.meConfHold || state.meTransferHold || state.peerConfHold || !state.peerMicOn || state.peerTransferHold || state.selfHold) {
                    return Transition(0);
                  }
                  return state.selfMicOn ? Transition(0) : Transition(198);
                }
                if (state.isSupervisor || state.meConfHold || state.meTransferHold) {
                  return Transition(0);
                }
                // peerConfHold needs peerMicOn on, with peerTransferHold and selfHold clear. With
                // selfMicOn off it gives 100 (UConferenceHold, disabled click handler).
                if (state.peerConfHold) {
                  if (!state.peerMicOn || state.peerTransferHold || state.selfHold) {
                    return Transition(0);
                  }
                  return state.selfMicOn ? Transition(0) : Transition(100);
                }
                if (state.peerMicOn) {
                  if (state.peerTransferHold) {
                    if (state.selfHold) {
                      return Transition(0);
                    }
                    return state.selfMicOn ? Transition(0) : Transition(101);
                  }
                  if (state.selfHold) {
                    return Transition(0);
                  }
                  // Worked example: tag 18 with gwChannel, gwMicOn, hasFarEnd, peerMicOn and
                  // selfMicOn set and every other flag clear gives rule 98. It is the only tag-18
                  // rule that accepts selfMicOn on, and it starts a Barge call reference and
                  // creates the UCID. With selfMicOn clear the result is 97 (UBusy).
                  return state.selfMicOn ? Transition(98) : Transition(97);
                }
                if (state.peerTransferHold || state.selfHold) {
                  return Transition(0);
                }
                return state.selfMicOn ? Transition(0) : Transition(102);
              }
              if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || !state.peerMicOn) {
                return Transition(0);
              }
              return state.selfMicOn ? Transition(0) : Transition(104);
            }
            if (state.hasFarEnd || state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || !state.peerMicOn) {
              return Transition(0);
            }
            return state.selfMicOn ? Transition(0) : Transition(104);
          }
          if (state.gwMicOn) {
            if (state.hasFarEnd || state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || !state.peerMicOn) {
              return Transition(0);
            }
            return state.selfMicOn ? Transition(0) : Transition(104);
          }
          if (state.hasFarEnd) {
            // hasFarEnd alone among gwChannel, gwMicOn and hasFarEnd gives rule 103 (PeerInitiated
            // with HsStop) rather than 104.
            if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || state.peerConfHold || !state.peerMicOn || state.peerTransferHold || state.selfHold) {
              return Transition(0);
            }
            return state.selfMicOn ? Transition(0) : Transition(103);
          }
          if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || !state.peerMicOn) {
            return Transition(0);
          }
          return state.selfMicOn ? Transition(0) : Transition(104);

        // Tag 19's fall-through guards require peerConfHold and peerMicOn both set, with everything else except selfMicOn
        // clear.
        case 19:
          if (state.allActivePeerNormalHold) {
            if (state.gwChannel) {
              if (state.gwMicOn) {
                if (state.hasFarEnd) {
                  // This leaf rejects peerConfHold, the reverse of the fall-through guards that
                  // require it. With allActivePeerNormalHold, gwChannel, gwMicOn and hasFarEnd
                  // set, peerConfHold clear gives 166 (AllHeld) and peerConfHold set is Invalid.
                  if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || state.peerConfHold || !state.peerMicOn || state.peerTransferHold || state.selfHold) {
                    return Transition(0);
                  }
                  return state.selfMicOn ? Transition(0) : Transition(166);
                }
                if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || !state.peerConfHold || !state.peerMicOn || state.peerTransferHold || state.selfHold) {
                  return Transition(0);
                }
                return state.selfMicOn ? Transition(0) : Transition(169);
              }
              if (state.hasFarEnd || state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || !state.peerConfHold || !state.peerMicOn || state.peerTransferHold || state.selfHold) {
                return Transition(0);
              }
              return state.selfMicOn ? Transition(0) : Transition(169);
            }
            if (state.gwMicOn) {
              if (state.hasFarEnd || state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || !state.peerConfHold || !state.peerMicOn || state.peerTransferHold || state.selfHold) {
                return Transition(0);
              }
              return state.selfMicOn ? Transition(0) : Transition(169);
            }
            if (state.hasFarEnd) {
              if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || !state.peerConfHold || !state.peerMicOn || state.peerTransferHold || state.selfHold) {
                return Transition(0);
              }
              return state.selfMicOn ? Transition(0) : Transition(168);
            }
            if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || !state.peerConfHold || !state.peerMicOn || state.peerTransferHold || state.selfHold) {
              return Transition(0);
            }
            return state.selfMicOn ? Transition(0) : Transition(169);
          }
          if (state.gwChannel) {
            if (state.gwMicOn) {
              if (state.hasFarEnd) {
                if (state.inConfLeg1) {
                  // With allActivePeerNormalHold clear, both conference-leg arms need peerConfHold
                  // and peerMicOn on, every other hold clear and selfMicOn off. Both give
                  // UConferenceHold: 186 for inConfLeg1 (fifth value 3, disabled click handler) or
                  // 200 for inConfLeg2 (fifth value 4, standard click handler).
                  if (state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || !state.peerConfHold || !state.peerMicOn || state.peerTransferHold || state.selfHold) {
                    return Transition(0);
                  }
                  return state.selfMicOn ? Transition(0) : Transition(186);
                }
                if (state.inConfLeg2) {
                  if (state.isSupervisor || state.meConfHold || state.meTransferHold || !state.peerConfHold || !state.peerMicOn || state.peerTransferHold || state.selfHold) {
                    return Transition(0);
                  }
                  return state.selfMicOn ? Transition(0) : Transition(200);
                }
                if (state.isSupervisor || state.meConfHold || state.meTransferHold) {
                  return Transition(0);
                }
                // With no conference leg, peerConfHold gives 164 (UConferenceHold), peerMicOn
                // alone gives 165 (UBusy) and neither gives 167 (URing). Each is reached only with
                // selfMicOn off.
                if (state.peerConfHold) {
                  if (!state.peerMicOn || state.peerTransferHold || state.selfHold) {
                    return Transition(0);
                  }
                  return state.selfMicOn ? Transition(0) : Transition(164);
                }
                if (state.peerMicOn) {
                  if (state.peerTransferHold || state.selfHold) {
                    return Transition(0);
                  }
                  return state.selfMicOn ? Transition(0) : Transition(165);
                }
                if (state.peerTransferHold || state.selfHold) {
                  return Transition(0);
                }
                return state.selfMicOn ? Transition(0) : Transition(167);
              }
              if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || !state.peerConfHold || !state.peerMicOn || state.peerTransferHold || state.selfHold) {
                return Transition(0);
              }
              return state.selfMicOn ? Transition(0) : Transition(169);
            }
            if (state.hasFarEnd || state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || !state.peerConfHold || !state.peerMicOn || state.peerTransferHold || state.selfHold) {
              return Transition(0);
            }
            return state.selfMicOn ? Transition(0) : Transition(169);
          }
          if (state.gwMicOn) {
            if (state.hasFarEnd || state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || !state.peerConfHold || !state.peerMicOn || state.peerTransferHold || state.selfHold) {
              return Transition(0);
            }
            return state.selfMicOn ? Transition(0) : Transition(169);
          }
          if (state.hasFarEnd) {
            if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || !state.peerConfHold || !state.peerMicOn || state.peerTransferHold || state.selfHold) {
              return Transition(0);
            }
            return state.selfMicOn ? Transition(0) : Transition(168);
          }
          // Worked example: tag 19 with peerConfHold and peerMicOn set and everything else clear
          // gives rule 169 (Offline with HsStop and a UCID clear). Adding hasFarEnd gives 168
          // (PeerInitiated). Clearing peerConfHold makes either input Invalid.
          if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || !state.peerConfHold || !state.peerMicOn || state.peerTransferHold || state.selfHold) {
            return Transition(0);
          }
          return state.selfMicOn ? Transition(0) : Transition(169);

        // Tag 20 checks allActivePeerNormalHold first. Under gwChannel, gwMicOn is tested before gwConnected, so with gwMicOn set the gwConnected flag is
        // never read.
        case 20:
          if (state.allActivePeerNormalHold) {
            // Tag 20 never reads inConfLeg1, inConfLeg2 or isSupervisor. Every rule it returns
            // carries a StopRung ring action except 72, and every rule needs selfMicOn off except
            // 75.
            if (state.hasFarEnd || state.peerMicOn) {
              return Transition(0);
            }
            return state.selfMicOn ? Transition(0) : Transition(77);
          }
          if (state.gwChannel) {
            if (state.gwMicOn) {
              if (state.hasFarEnd) {
                // Any of meConfHold, meTransferHold or peerConfHold rejects before the microphones
                // are read. peerMicOn on then gives 76 (UBusy with StopRung) when peerTransferHold
                // and selfHold are clear.
                if (state.meConfHold || state.meTransferHold || state.peerConfHold) {
                  return Transition(0);
                }
                if (state.peerMicOn) {
                  if (state.peerTransferHold || state.selfHold) {
                    return Transition(0);
                  }
                  return state.selfMicOn ? Transition(0) : Transition(76);
                }
                if (state.peerTransferHold || state.selfHold) {
                  return Transition(0);
                }
                // This is the only tag-20 leaf where selfMicOn true is accepted: it gives rule 75, which
                // starts a call reference and creates the UCID.
                return state.selfMicOn ? Transition(75) : Transition(72);
              }
              if (state.peerMicOn) {
                return Transition(0);
              }
              return state.selfMicOn ? Transition(0) : Transition(77);
            }
            // With gwMicOn clear, gwConnected set gives rule 77 only when hasFarEnd and peerMicOn
            // are both clear. gwConnected set with hasFarEnd is Invalid, so the rule-74 arm below
            // requires gwConnected clear.
            if (state.gwConnected) {
              if (state.hasFarEnd || state.peerMicOn) {
                return Transition(0);
              }
              return state.selfMicOn ? Transition(0) : Transition(77);
            }
            if (state.hasFarEnd) {
              // hasFarEnd with gwChannel set and gwMicOn and gwConnected clear gives 74 (Idle with
              // HsStop and a UserRelease stop). With gwChannel clear it gives 73 (Idle with
              // HsMissed). Both need peerMicOn off and every hold clear.
              if (state.meConfHold || state.meTransferHold || state.peerConfHold || state.peerMicOn || state.peerTransferHold || state.selfHold) {
                return Transition(0);
              }
              return state.selfMicOn ? Transition(0) : Transition(74);
            }
            if (state.peerMicOn) {
              return Transition(0);
            }
            return state.selfMicOn ? Transition(0) : Transition(77);
          }
          if (state.gwMicOn) {
            if (state.hasFarEnd || state.peerMicOn) {
              return Transition(0);
            }
            return state.selfMicOn ? Transition(0) : Transition(77);
          }
          if (state.hasFarEnd) {
            if (state.meConfHold || state.meTransferHold || state.peerConfHold || state.peerMicOn || state.peerTransferHold || state.selfHold) {
              return Transition(0);
            }
            return state.selfMicOn ? Transition(0) : Transition(73);
          }
          // Worked example: tag 20 with every flag clear reaches this test and gives rule 77
          // (Offline with HsStop, a UCID clear and StopRung). Setting selfMicOn alone makes the
          // input Invalid.
          if (state.peerMicOn) {
            return Transition(0);
          }
          return state.selfMicOn ? Transition(0) : Transition(77);

        // Tag 21 never tests allActivePeerNormalHold at the top. It is read only inside the gwChannel, gwMicOn and hasFarEnd path and in
        // the inConfLeg1 guard.
        case 21:
          if (state.gwChannel) {
            if (state.gwMicOn) {
              if (state.hasFarEnd) {
                if (state.inConfLeg1) {
                  // Here allActivePeerNormalHold must be clear and peerTransferHold must be set, a pattern used only for rule 187.
                  if (state.allActivePeerNormalHold || state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || state.peerConfHold || !state.peerMicOn || !state.peerTransferHold || state.selfHold) {
                    return Transition(0);
                  }
                  return state.selfMicOn ? Transition(0) : Transition(187);
                }
                // With inConfLeg1 clear, inConfLeg2, isSupervisor and the me and peer conference
                // holds all reject. Together with the fall-through guards, this means tag 21 has
                // no inConfLeg2 or supervisor rule.
                if (state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || state.peerConfHold) {
                  return Transition(0);
                }
                if (state.peerMicOn) {
                  if (state.peerTransferHold) {
                    if (state.selfHold) {
                      return Transition(0);
                    }
                    // peerMicOn and peerTransferHold set with selfHold clear accept both selfMicOn values, giving rule 143 or rule
                    // 144.
                    return state.selfMicOn ? Transition(143) : Transition(144);
                  }
                  // With peerMicOn on and peerTransferHold clear, selfHold rejects and selfMicOn
                  // must be off. allActivePeerNormalHold then picks 145 (AllHeld) over 146
                  // (UBusy).
                  if (state.allActivePeerNormalHold) {
                    if (state.selfHold) {
                      return Transition(0);
                    }
                    return state.selfMicOn ? Transition(0) : Transition(145);
                  }
                  if (state.selfHold) {
                    return Transition(0);
                  }
                  return state.selfMicOn ? Transition(0) : Transition(146);
                }
                // With peerMicOn off, allActivePeerNormalHold set is rejected. Rule 148 (URing)
                // needs it clear, along with peerTransferHold and selfHold.
                if (state.allActivePeerNormalHold || state.peerTransferHold || state.selfHold) {
                  return Transition(0);
                }
                return state.selfMicOn ? Transition(0) : Transition(148);
              }
              if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || !state.peerMicOn) {
                return Transition(0);
              }
              return state.selfMicOn ? Transition(0) : Transition(149);
            }
            if (state.hasFarEnd || state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || !state.peerMicOn) {
              return Transition(0);
            }
            return state.selfMicOn ? Transition(0) : Transition(149);
          }
          if (state.gwMicOn) {
            if (state.hasFarEnd || state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || !state.peerMicOn) {
              return Transition(0);
            }
            return state.selfMicOn ? Transition(0) : Transition(149);
          }
          if (state.hasFarEnd) {
            // hasFarEnd alone among gwChannel, gwMicOn and hasFarEnd needs peerMicOn and
            // peerTransferHold both on, and gives 147 (PeerInitiated with HsStop). Unlike the
            // rule-187 guard, this one never reads allActivePeerNormalHold.
            if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || state.meConfHold || state.meTransferHold || state.peerConfHold || !state.peerMicOn || !state.peerTransferHold || state.selfHold) {
              return Transition(0);
            }
            return state.selfMicOn ? Transition(0) : Transition(147);
          }
          // Worked example: tag 21 with every flag clear fails on peerMicOn and is Invalid.
          // peerMicOn alone gives rule 149 (Offline with HsStop and a UCID clear).
          if (state.inConfLeg1 || state.inConfLeg2 || state.isSupervisor || !state.peerMicOn) {
            return Transition(0);
          }
          return state.selfMicOn ? Transition(0) : Transition(149);

        // Tags with no case return the same Invalid result as a rejected combination, so callers
        // cannot tell them apart from the value alone.
        default:
          return Transition(0);
      }
    }

    /// <summary>
    /// Builds the change for a rule number. It allocates a new CdtStateChange, a new CrAction and
    /// any non-empty arrays on every call; only the empty arrays come from Array.Empty. The sixth
    /// argument always equals the rule number, so a result shows which rule produced it. The fifth
    /// argument is 0 for rules up to 169, 1 for 171 and 173, 2 for 175 to 180, 3 for 182 to 190,
    /// and 4 for 192 to 200. Numbers with no case, such as 0, 1, 12 or 19, fall to the Invalid
    /// default.
    /// </summary>
    private static CdtStateChange Transition(int rule) {
      // Every number GetState passes has a case below, so an Invalid result can only come from
      // rule 0. A new rule number used in GetState needs its own case here. Without one, it falls
      // to the default and reads as no match.
      switch (rule) {
        // Rules whose target state or actions coincide (for example 82 and 83, or 151 and 152) are
        // still kept separate. The rule number carried in the result tells them apart.
        case 2: return new CdtStateChange(CdtState.AllHeld, new CdtTransitionAction[] { CdtTransitionAction.HsStart }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 2, ClickHandlerMode.Standard);
        // Rules 3, 183 and 193 build the same UConferenceHold change with HsStart and a disabled
        // click handler, differing only in the fifth value (0, 3 and 4). Rules 182 and 192 do the
        // same for UBusy with a standard click handler.
        case 3: return new CdtStateChange(CdtState.UConferenceHold, new CdtTransitionAction[] { CdtTransitionAction.HsStart }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 3, ClickHandlerMode.Disabled);
        case 4: return new CdtStateChange(CdtState.UTransferHold, new CdtTransitionAction[] { CdtTransitionAction.HsStart }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 4, ClickHandlerMode.Disabled);
        // Rules 5, 13 and 15 build identical changes: Idle, no actions, no call-record action,
        // standard click handler. Rule 44 differs from them only by a disabled click handler.
        case 5: return new CdtStateChange(CdtState.Idle, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 5, ClickHandlerMode.Standard);
        // Rules 6, 17, 22, 27 and 46 build identical PeerInitiated changes with no actions and a
        // disabled click handler. Rules 7, 29 and 42 do the same for PeerPreRing.
        case 6: return new CdtStateChange(CdtState.PeerInitiated, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 6, ClickHandlerMode.Disabled);
        case 7: return new CdtStateChange(CdtState.PeerPreRing, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 7, ClickHandlerMode.Disabled);
        // Rules 8 and 47 build the same PeerRing change with HsStart. Rules 10 and 16 build the
        // same URing change with HsReceived and PlayRung.
        case 8: return new CdtStateChange(CdtState.PeerRing, new CdtTransitionAction[] { CdtTransitionAction.HsStart }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 8, ClickHandlerMode.Standard);
        case 9: return new CdtStateChange(CdtState.UBusy, new CdtTransitionAction[] { CdtTransitionAction.HsStart }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 9, ClickHandlerMode.Standard);
        case 10: return new CdtStateChange(CdtState.URing, new CdtTransitionAction[] { CdtTransitionAction.HsReceived }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[] { RingAction.PlayRung }, 0, 10, ClickHandlerMode.Standard);
        // Rules 11 and 18 build identical Offline changes with no actions and no call-record
        // action.
        case 11: return new CdtStateChange(CdtState.Offline, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 11, ClickHandlerMode.Disabled);
        case 13: return new CdtStateChange(CdtState.Idle, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 13, ClickHandlerMode.Standard);
        case 14: return new CdtStateChange(CdtState.Initiated, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.Start, CrEvent.Initiated, CrUcid.Create), Array.Empty<RingAction>(), 0, 14, ClickHandlerMode.Standard);
        case 15: return new CdtStateChange(CdtState.Idle, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 15, ClickHandlerMode.Standard);
        case 16: return new CdtStateChange(CdtState.URing, new CdtTransitionAction[] { CdtTransitionAction.HsReceived }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[] { RingAction.PlayRung }, 0, 16, ClickHandlerMode.Standard);
        case 17: return new CdtStateChange(CdtState.PeerInitiated, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 17, ClickHandlerMode.Disabled);
        case 18: return new CdtStateChange(CdtState.Offline, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 18, ClickHandlerMode.Disabled);
        case 20: return new CdtStateChange(CdtState.Idle, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.Stop, CrEvent.IncompleteRelease, CrUcid.Clear), Array.Empty<RingAction>(), 0, 20, ClickHandlerMode.Standard);
        case 21: return new CdtStateChange(CdtState.PreRing, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[] { RingAction.PlayRing }, 0, 21, ClickHandlerMode.Standard);
        case 22: return new CdtStateChange(CdtState.PeerInitiated, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 22, ClickHandlerMode.Disabled);
        case 23: return new CdtStateChange(CdtState.Initiated, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 23, ClickHandlerMode.Inherit);
        case 24: return new CdtStateChange(CdtState.Initiated, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 24, ClickHandlerMode.Inherit);
        // The order within an action array follows the listing, for example AutoDrop before
        // HsStop. Any consumer that runs actions in array order depends on this order.
        case 25: return new CdtStateChange(CdtState.Offline, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop, CdtTransitionAction.HsStop }, new CrAction(Cr.Stop, CrEvent.IncompleteRelease, CrUcid.Clear), Array.Empty<RingAction>(), 0, 25, ClickHandlerMode.Disabled);
        case 27: return new CdtStateChange(CdtState.PeerInitiated, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 27, ClickHandlerMode.Disabled);
        case 28: return new CdtStateChange(CdtState.Idle, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.Clear), Array.Empty<RingAction>(), 0, 28, ClickHandlerMode.Standard);
        case 29: return new CdtStateChange(CdtState.PeerPreRing, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 29, ClickHandlerMode.Disabled);
        case 30: return new CdtStateChange(CdtState.Initiated, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 30, ClickHandlerMode.Disabled);
        // Rules 31, 70, 104, 129, 149 and 169 build identical Offline changes with HsStop and a
        // UCID clear, but no call-record stop. Rule 77 adds StopRung to the same change.
        case 31: return new CdtStateChange(CdtState.Offline, new CdtTransitionAction[] { CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.Clear), Array.Empty<RingAction>(), 0, 31, ClickHandlerMode.Disabled);
        case 33: return new CdtStateChange(CdtState.PreRing, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 33, ClickHandlerMode.Standard);
        // Rule 34 and rule 54 differ only in the ring list: 34 adds StopRing.
        case 34: return new CdtStateChange(CdtState.AllBusy, new CdtTransitionAction[] { CdtTransitionAction.CanHold, CdtTransitionAction.CanConfHold, CdtTransitionAction.CanXferHold }, new CrAction(Cr.Event, CrEvent.Connect, CrUcid.None), new RingAction[] { RingAction.StopRing }, 0, 34, ClickHandlerMode.Standard);
        case 35: return new CdtStateChange(CdtState.Idle, new CdtTransitionAction[] { CdtTransitionAction.HsStop }, new CrAction(Cr.Stop, CrEvent.AutoRelease, CrUcid.Clear), new RingAction[] { RingAction.StopRing }, 0, 35, ClickHandlerMode.Disabled);
        case 36: return new CdtStateChange(CdtState.URing, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.Stop, CrEvent.IncompleteRelease, CrUcid.Clear), new RingAction[] { RingAction.StopRing }, 0, 36, ClickHandlerMode.Disabled);
        // DisplayError comes first here, ahead of AutoDrop and HsStop. The same three-action order
        // is used by rules 55 and 62.
        case 37: return new CdtStateChange(CdtState.Initiated, new CdtTransitionAction[] { CdtTransitionAction.DisplayError, CdtTransitionAction.AutoDrop, CdtTransitionAction.HsStop }, new CrAction(Cr.Stop, CrEvent.IncompleteRelease, CrUcid.Clear), new RingAction[] { RingAction.StopRing }, 0, 37, ClickHandlerMode.Disabled);
        case 38: return new CdtStateChange(CdtState.IRing, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[] { RingAction.StopRing }, 0, 38, ClickHandlerMode.Standard);
        case 39: return new CdtStateChange(CdtState.URing, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[] { RingAction.StopRing }, 0, 39, ClickHandlerMode.Inherit);
        case 40: return new CdtStateChange(CdtState.Offline, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop, CdtTransitionAction.HsStop }, new CrAction(Cr.Stop, CrEvent.IncompleteRelease, CrUcid.Clear), new RingAction[] { RingAction.StopRing }, 0, 40, ClickHandlerMode.Disabled);
        case 42: return new CdtStateChange(CdtState.PeerPreRing, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 42, ClickHandlerMode.Disabled);
        // Rules 43, 68, 97, 127, 146 and 165 build identical UBusy changes with no actions and a
        // standard click handler. Rules 117, 138 and 159 are the same with an inherited click
        // handler, and 198 is the same with fifth value 4.
        case 43: return new CdtStateChange(CdtState.UBusy, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 43, ClickHandlerMode.Standard);
        case 44: return new CdtStateChange(CdtState.Idle, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 44, ClickHandlerMode.Disabled);
        // Rules 45, 107, 130, 137, 148, 158 and 167 build identical URing changes with no actions
        // and a disabled click handler. Rules 48 and 72 are the same with an inherited click
        // handler, and 67 and 102 add HsStop.
        case 45: return new CdtStateChange(CdtState.URing, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 45, ClickHandlerMode.Disabled);
        case 46: return new CdtStateChange(CdtState.PeerInitiated, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 46, ClickHandlerMode.Disabled);
        case 47: return new CdtStateChange(CdtState.PeerRing, new CdtTransitionAction[] { CdtTransitionAction.HsStart }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 47, ClickHandlerMode.Standard);
        case 48: return new CdtStateChange(CdtState.URing, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 48, ClickHandlerMode.Inherit);
        case 49: return new CdtStateChange(CdtState.Offline, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.Clear), Array.Empty<RingAction>(), 0, 49, ClickHandlerMode.Disabled);
        case 51: return new CdtStateChange(CdtState.IRing, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 51, ClickHandlerMode.Standard);
        case 52: return new CdtStateChange(CdtState.GRing, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.Event, CrEvent.Barge, CrUcid.None), Array.Empty<RingAction>(), 0, 52, ClickHandlerMode.Inherit);
        case 53: return new CdtStateChange(CdtState.URing, new CdtTransitionAction[] { CdtTransitionAction.HsStop }, new CrAction(Cr.Stop, CrEvent.IncompleteRelease, CrUcid.Clear), Array.Empty<RingAction>(), 0, 53, ClickHandlerMode.Inherit);
        // Rules 54 and 61 build identical AllBusy changes with the three Can actions and a Connect
        // event.
        case 54: return new CdtStateChange(CdtState.AllBusy, new CdtTransitionAction[] { CdtTransitionAction.CanHold, CdtTransitionAction.CanConfHold, CdtTransitionAction.CanXferHold }, new CrAction(Cr.Event, CrEvent.Connect, CrUcid.None), Array.Empty<RingAction>(), 0, 54, ClickHandlerMode.Standard);
        case 55: return new CdtStateChange(CdtState.Initiated, new CdtTransitionAction[] { CdtTransitionAction.DisplayError, CdtTransitionAction.AutoDrop, CdtTransitionAction.HsStop }, new CrAction(Cr.Stop, CrEvent.IncompleteRelease, CrUcid.Clear), Array.Empty<RingAction>(), 0, 55, ClickHandlerMode.Disabled);
        // Rules 25, 56 and 63 build identical Offline changes with AutoDrop then HsStop and an
        // IncompleteRelease stop that clears the UCID. Rule 95 has the same actions with an
        // AutoRelease stop, and rule 40 adds StopRing.
        case 56: return new CdtStateChange(CdtState.Offline, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop, CdtTransitionAction.HsStop }, new CrAction(Cr.Stop, CrEvent.IncompleteRelease, CrUcid.Clear), Array.Empty<RingAction>(), 0, 56, ClickHandlerMode.Disabled);
        case 58: return new CdtStateChange(CdtState.GRing, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.Event, CrEvent.Barge, CrUcid.None), Array.Empty<RingAction>(), 0, 58, ClickHandlerMode.Standard);
        case 59: return new CdtStateChange(CdtState.IRing, new CdtTransitionAction[] { CdtTransitionAction.HsStop }, new CrAction(Cr.Event, CrEvent.Barge, CrUcid.None), Array.Empty<RingAction>(), 0, 59, ClickHandlerMode.Standard);
        case 60: return new CdtStateChange(CdtState.PeerRing, new CdtTransitionAction[] { CdtTransitionAction.HsStop }, new CrAction(Cr.Stop, CrEvent.GroupRingRelease, CrUcid.None), Array.Empty<RingAction>(), 0, 60, ClickHandlerMode.Inherit);
        case 61: return new CdtStateChange(CdtState.AllBusy, new CdtTransitionAction[] { CdtTransitionAction.CanHold, CdtTransitionAction.CanConfHold, CdtTransitionAction.CanXferHold }, new CrAction(Cr.Event, CrEvent.Connect, CrUcid.None), Array.Empty<RingAction>(), 0, 61, ClickHandlerMode.Standard);
        case 62: return new CdtStateChange(CdtState.Initiated, new CdtTransitionAction[] { CdtTransitionAction.DisplayError, CdtTransitionAction.AutoDrop, CdtTransitionAction.HsStop }, new CrAction(Cr.Stop, CrEvent.IncompleteRelease, CrUcid.Clear), Array.Empty<RingAction>(), 0, 62, ClickHandlerMode.Disabled);
        case 63: return new CdtStateChange(CdtState.Offline, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop, CdtTransitionAction.HsStop }, new CrAction(Cr.Stop, CrEvent.IncompleteRelease, CrUcid.Clear), Array.Empty<RingAction>(), 0, 63, ClickHandlerMode.Disabled);
        case 65: return new CdtStateChange(CdtState.PeerRing, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 65, ClickHandlerMode.Standard);
        case 66: return new CdtStateChange(CdtState.GRing, new CdtTransitionAction[] { CdtTransitionAction.HsStart }, new CrAction(Cr.Start, CrEvent.Barge, CrUcid.None), Array.Empty<RingAction>(), 0, 66, ClickHandlerMode.Standard);
        case 67: return new CdtStateChange(CdtState.URing, new CdtTransitionAction[] { CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 67, ClickHandlerMode.Disabled);
        case 68: return new CdtStateChange(CdtState.UBusy, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 68, ClickHandlerMode.Standard);
        // Rules 69, 103, 128, 147 and 168 build identical PeerInitiated changes with HsStop and a
        // disabled click handler.
        case 69: return new CdtStateChange(CdtState.PeerInitiated, new CdtTransitionAction[] { CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 69, ClickHandlerMode.Disabled);
        case 70: return new CdtStateChange(CdtState.Offline, new CdtTransitionAction[] { CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.Clear), Array.Empty<RingAction>(), 0, 70, ClickHandlerMode.Disabled);
        case 72: return new CdtStateChange(CdtState.URing, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 72, ClickHandlerMode.Inherit);
        case 73: return new CdtStateChange(CdtState.Idle, new CdtTransitionAction[] { CdtTransitionAction.HsMissed }, new CrAction(Cr.None, CrEvent.None, CrUcid.Clear), new RingAction[] { RingAction.StopRung }, 0, 73, ClickHandlerMode.Standard);
        case 74: return new CdtStateChange(CdtState.Idle, new CdtTransitionAction[] { CdtTransitionAction.HsStop }, new CrAction(Cr.Stop, CrEvent.UserRelease, CrUcid.Clear), new RingAction[] { RingAction.StopRung }, 0, 74, ClickHandlerMode.Standard);
        // Rule 75 is the one AllBusy rule that adds HsAnswered to the three Can* actions. It also
        // starts the call reference and creates the UCID.
        case 75: return new CdtStateChange(CdtState.AllBusy, new CdtTransitionAction[] { CdtTransitionAction.CanHold, CdtTransitionAction.CanConfHold, CdtTransitionAction.CanXferHold, CdtTransitionAction.HsAnswered }, new CrAction(Cr.Start, CrEvent.Answered, CrUcid.Create), new RingAction[] { RingAction.StopRung }, 0, 75, ClickHandlerMode.Standard);
        case 76: return new CdtStateChange(CdtState.UBusy, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[] { RingAction.StopRung }, 0, 76, ClickHandlerMode.Standard);
        case 77: return new CdtStateChange(CdtState.Offline, new CdtTransitionAction[] { CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.Clear), new RingAction[] { RingAction.StopRung }, 0, 77, ClickHandlerMode.Disabled);
        case 79: return new CdtStateChange(CdtState.UBusy, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.Stop, CrEvent.UserRelease, CrUcid.Clear), Array.Empty<RingAction>(), 0, 79, ClickHandlerMode.Standard);
        case 80: return new CdtStateChange(CdtState.URing, new CdtTransitionAction[] { CdtTransitionAction.HsStop }, new CrAction(Cr.Stop, CrEvent.UserRelease, CrUcid.Clear), Array.Empty<RingAction>(), 0, 80, ClickHandlerMode.Disabled);
        case 81: return new CdtStateChange(CdtState.IHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.Stop, CrEvent.Hold, CrUcid.None), Array.Empty<RingAction>(), 0, 81, ClickHandlerMode.Standard);
        case 82: return new CdtStateChange(CdtState.AllHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.Stop, CrEvent.Hold, CrUcid.None), Array.Empty<RingAction>(), 0, 82, ClickHandlerMode.Standard);
        case 83: return new CdtStateChange(CdtState.AllHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.Stop, CrEvent.Hold, CrUcid.None), Array.Empty<RingAction>(), 0, 83, ClickHandlerMode.Standard);
        case 84: return new CdtStateChange(CdtState.AllHeld, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.Stop, CrEvent.UserRelease, CrUcid.Clear), Array.Empty<RingAction>(), 0, 84, ClickHandlerMode.Standard);
        case 85: return new CdtStateChange(CdtState.IConferenceHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.Stop, CrEvent.ConfHold, CrUcid.None), Array.Empty<RingAction>(), 0, 85, ClickHandlerMode.Standard);
        case 86: return new CdtStateChange(CdtState.AllBusy, new CdtTransitionAction[] { CdtTransitionAction.AutoDropConfHold }, new CrAction(Cr.Event, CrEvent.Barge, CrUcid.None), Array.Empty<RingAction>(), 0, 86, ClickHandlerMode.Inherit);
        case 87: return new CdtStateChange(CdtState.UConferenceHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.Stop, CrEvent.UserRelease, CrUcid.Clear), Array.Empty<RingAction>(), 0, 87, ClickHandlerMode.Disabled);
        case 88: return new CdtStateChange(CdtState.ITransferHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.Stop, CrEvent.TranHold, CrUcid.None), Array.Empty<RingAction>(), 0, 88, ClickHandlerMode.Inherit);
        case 89: return new CdtStateChange(CdtState.AllBusy, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop }, new CrAction(Cr.Event, CrEvent.Barge, CrUcid.None), Array.Empty<RingAction>(), 0, 89, ClickHandlerMode.Disabled);
        case 90: return new CdtStateChange(CdtState.UTransferHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.Stop, CrEvent.AutoRelease, CrUcid.Clear), Array.Empty<RingAction>(), 0, 90, ClickHandlerMode.Disabled);
        // Rules 91 and 98 share the AllBusy target and the CanHold and CanConfHold actions, but
        // differ in the call-record action. Rule 91 only records a Barge event; rule 98 starts the
        // call reference and creates the UCID.
        case 91: return new CdtStateChange(CdtState.AllBusy, new CdtTransitionAction[] { CdtTransitionAction.CanHold, CdtTransitionAction.CanConfHold }, new CrAction(Cr.Event, CrEvent.Barge, CrUcid.None), Array.Empty<RingAction>(), 0, 91, ClickHandlerMode.Standard);
        // Rules 92, 185 and 195 build AllBusy with CanHold alone and a Barge event, differing only
        // in the fifth value (0, 3 and 4).
        case 92: return new CdtStateChange(CdtState.AllBusy, new CdtTransitionAction[] { CdtTransitionAction.CanHold }, new CrAction(Cr.Event, CrEvent.Barge, CrUcid.None), Array.Empty<RingAction>(), 0, 92, ClickHandlerMode.Standard);
        case 93: return new CdtStateChange(CdtState.AllBusy, new CdtTransitionAction[] { CdtTransitionAction.CanHold, CdtTransitionAction.CanConfHold, CdtTransitionAction.CanXferHold }, new CrAction(Cr.Event, CrEvent.Barge, CrUcid.None), Array.Empty<RingAction>(), 0, 93, ClickHandlerMode.Standard);
        case 94: return new CdtStateChange(CdtState.Initiated, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop, CdtTransitionAction.HsStop }, new CrAction(Cr.Stop, CrEvent.AutoRelease, CrUcid.Clear), Array.Empty<RingAction>(), 0, 94, ClickHandlerMode.Disabled);
        case 95: return new CdtStateChange(CdtState.Offline, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop, CdtTransitionAction.HsStop }, new CrAction(Cr.Stop, CrEvent.AutoRelease, CrUcid.Clear), Array.Empty<RingAction>(), 0, 95, ClickHandlerMode.Disabled);
        case 97: return new CdtStateChange(CdtState.UBusy, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 97, ClickHandlerMode.Standard);
        case 98: return new CdtStateChange(CdtState.AllBusy, new CdtTransitionAction[] { CdtTransitionAction.CanHold, CdtTransitionAction.CanConfHold }, new CrAction(Cr.Start, CrEvent.Barge, CrUcid.Create), Array.Empty<RingAction>(), 0, 98, ClickHandlerMode.Standard);
        // Rules 99, 125, 145 and 166 build identical AllHeld changes with no actions. Rules 108,
        // 139 and 160 are the same with an inherited click handler, and 199 is the same with fifth
        // value 4.
        case 99: return new CdtStateChange(CdtState.AllHeld, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 99, ClickHandlerMode.Standard);
        // Rules 100, 118 and 164 build identical UConferenceHold changes. Rule 186 adds fifth
        // value 3, while 200 has fifth value 4 and a standard click handler.
        case 100: return new CdtStateChange(CdtState.UConferenceHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 100, ClickHandlerMode.Disabled);
        // Rules 101 and 144 build identical UTransferHold changes. Rule 187 differs by fifth value
        // 3, and rule 143 adds AutoDrop.
        case 101: return new CdtStateChange(CdtState.UTransferHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 101, ClickHandlerMode.Disabled);
        case 102: return new CdtStateChange(CdtState.URing, new CdtTransitionAction[] { CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 102, ClickHandlerMode.Disabled);
        case 103: return new CdtStateChange(CdtState.PeerInitiated, new CdtTransitionAction[] { CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 103, ClickHandlerMode.Disabled);
        case 104: return new CdtStateChange(CdtState.Offline, new CdtTransitionAction[] { CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.Clear), Array.Empty<RingAction>(), 0, 104, ClickHandlerMode.Disabled);
        // Rules 106, 109, 120, 134, 135, 154 and 155 build identical AllHold changes with no
        // actions. Rule 119 is the same with an inherited click handler, and 188 and 197 carry
        // fifth values 3 and 4.
        case 106: return new CdtStateChange(CdtState.AllHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 106, ClickHandlerMode.Standard);
        case 107: return new CdtStateChange(CdtState.URing, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 107, ClickHandlerMode.Disabled);
        case 108: return new CdtStateChange(CdtState.AllHeld, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 108, ClickHandlerMode.Inherit);
        case 109: return new CdtStateChange(CdtState.AllHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 109, ClickHandlerMode.Standard);
        case 110: return new CdtStateChange(CdtState.IHold, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 110, ClickHandlerMode.Standard);
        case 111: return new CdtStateChange(CdtState.AllBusy, new CdtTransitionAction[] { CdtTransitionAction.CanHold, CdtTransitionAction.CanConfHold }, new CrAction(Cr.Start, CrEvent.Hold, CrUcid.None), Array.Empty<RingAction>(), 0, 111, ClickHandlerMode.Standard);
        // Rules 112 and 121 build identical changes. Rules 126, 136 and 157 share the same target
        // and three Can actions and differ only in the call-record action. Rule 126 creates the
        // UCID with a Hold event, 136 uses TranHold and 157 uses ConfHold.
        case 112: return new CdtStateChange(CdtState.AllBusy, new CdtTransitionAction[] { CdtTransitionAction.CanHold, CdtTransitionAction.CanConfHold, CdtTransitionAction.CanXferHold }, new CrAction(Cr.Start, CrEvent.Hold, CrUcid.None), Array.Empty<RingAction>(), 0, 112, ClickHandlerMode.Standard);
        // Rules 113, 122, 140 and 161 build identical Initiated changes with AutoDrop then HsStop
        // and no call-record action. Rules 114, 123, 141 and 162 are the matching Offline changes,
        // which also clear the UCID.
        case 113: return new CdtStateChange(CdtState.Initiated, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop, CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 113, ClickHandlerMode.Disabled);
        case 114: return new CdtStateChange(CdtState.Offline, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop, CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.Clear), Array.Empty<RingAction>(), 0, 114, ClickHandlerMode.Disabled);
        // Rules 116, 133 and 153 build identical IHold changes with no actions. Rules 189 and 190
        // carry fifth value 3 and rule 196 carries fifth value 4. Rules 177, 178 and 179 add
        // HsStop and carry fifth value 2.
        case 116: return new CdtStateChange(CdtState.IHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 116, ClickHandlerMode.Standard);
        case 117: return new CdtStateChange(CdtState.UBusy, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 117, ClickHandlerMode.Inherit);
        case 118: return new CdtStateChange(CdtState.UConferenceHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 118, ClickHandlerMode.Disabled);
        case 119: return new CdtStateChange(CdtState.AllHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 119, ClickHandlerMode.Inherit);
        case 120: return new CdtStateChange(CdtState.AllHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 120, ClickHandlerMode.Standard);
        case 121: return new CdtStateChange(CdtState.AllBusy, new CdtTransitionAction[] { CdtTransitionAction.CanHold, CdtTransitionAction.CanConfHold, CdtTransitionAction.CanXferHold }, new CrAction(Cr.Start, CrEvent.Hold, CrUcid.None), Array.Empty<RingAction>(), 0, 121, ClickHandlerMode.Standard);
        case 122: return new CdtStateChange(CdtState.Initiated, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop, CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 122, ClickHandlerMode.Disabled);
        case 123: return new CdtStateChange(CdtState.Offline, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop, CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.Clear), Array.Empty<RingAction>(), 0, 123, ClickHandlerMode.Disabled);
        case 125: return new CdtStateChange(CdtState.AllHeld, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 125, ClickHandlerMode.Standard);
        case 126: return new CdtStateChange(CdtState.AllBusy, new CdtTransitionAction[] { CdtTransitionAction.CanHold, CdtTransitionAction.CanConfHold, CdtTransitionAction.CanXferHold }, new CrAction(Cr.Start, CrEvent.Hold, CrUcid.Create), Array.Empty<RingAction>(), 0, 126, ClickHandlerMode.Standard);
        case 127: return new CdtStateChange(CdtState.UBusy, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 127, ClickHandlerMode.Standard);
        case 128: return new CdtStateChange(CdtState.PeerInitiated, new CdtTransitionAction[] { CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 128, ClickHandlerMode.Disabled);
        case 129: return new CdtStateChange(CdtState.Offline, new CdtTransitionAction[] { CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.Clear), Array.Empty<RingAction>(), 0, 129, ClickHandlerMode.Disabled);
        case 130: return new CdtStateChange(CdtState.URing, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 130, ClickHandlerMode.Disabled);
        case 132: return new CdtStateChange(CdtState.ITransferHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 132, ClickHandlerMode.Standard);
        case 133: return new CdtStateChange(CdtState.IHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 133, ClickHandlerMode.Standard);
        case 134: return new CdtStateChange(CdtState.AllHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 134, ClickHandlerMode.Standard);
        case 135: return new CdtStateChange(CdtState.AllHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 135, ClickHandlerMode.Standard);
        case 136: return new CdtStateChange(CdtState.AllBusy, new CdtTransitionAction[] { CdtTransitionAction.CanHold, CdtTransitionAction.CanConfHold, CdtTransitionAction.CanXferHold }, new CrAction(Cr.Start, CrEvent.TranHold, CrUcid.None), Array.Empty<RingAction>(), 0, 136, ClickHandlerMode.Standard);
        case 137: return new CdtStateChange(CdtState.URing, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 137, ClickHandlerMode.Disabled);
        case 138: return new CdtStateChange(CdtState.UBusy, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 138, ClickHandlerMode.Inherit);
        case 139: return new CdtStateChange(CdtState.AllHeld, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 139, ClickHandlerMode.Inherit);
        case 140: return new CdtStateChange(CdtState.Initiated, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop, CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 140, ClickHandlerMode.Disabled);
        case 141: return new CdtStateChange(CdtState.Offline, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop, CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.Clear), Array.Empty<RingAction>(), 0, 141, ClickHandlerMode.Disabled);
        case 143: return new CdtStateChange(CdtState.UTransferHold, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 143, ClickHandlerMode.Disabled);
        case 144: return new CdtStateChange(CdtState.UTransferHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 144, ClickHandlerMode.Disabled);
        case 145: return new CdtStateChange(CdtState.AllHeld, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 145, ClickHandlerMode.Standard);
        case 146: return new CdtStateChange(CdtState.UBusy, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 146, ClickHandlerMode.Standard);
        case 147: return new CdtStateChange(CdtState.PeerInitiated, new CdtTransitionAction[] { CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 147, ClickHandlerMode.Disabled);
        case 148: return new CdtStateChange(CdtState.URing, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 148, ClickHandlerMode.Disabled);
        case 149: return new CdtStateChange(CdtState.Offline, new CdtTransitionAction[] { CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.Clear), Array.Empty<RingAction>(), 0, 149, ClickHandlerMode.Disabled);
        case 151: return new CdtStateChange(CdtState.IConferenceHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 151, ClickHandlerMode.Standard);
        case 152: return new CdtStateChange(CdtState.IConferenceHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 152, ClickHandlerMode.Standard);
        case 153: return new CdtStateChange(CdtState.IHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 153, ClickHandlerMode.Standard);
        case 154: return new CdtStateChange(CdtState.AllHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 154, ClickHandlerMode.Standard);
        case 155: return new CdtStateChange(CdtState.AllHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 155, ClickHandlerMode.Standard);
        // Rules 111 and 156 share AllBusy with CanHold and CanConfHold, and both start a call
        // reference: 111 with a Hold event and 156 with a ConfHold event.
        case 156: return new CdtStateChange(CdtState.AllBusy, new CdtTransitionAction[] { CdtTransitionAction.CanHold, CdtTransitionAction.CanConfHold }, new CrAction(Cr.Start, CrEvent.ConfHold, CrUcid.None), Array.Empty<RingAction>(), 0, 156, ClickHandlerMode.Standard);
        case 157: return new CdtStateChange(CdtState.AllBusy, new CdtTransitionAction[] { CdtTransitionAction.CanHold, CdtTransitionAction.CanConfHold, CdtTransitionAction.CanXferHold }, new CrAction(Cr.Start, CrEvent.ConfHold, CrUcid.None), Array.Empty<RingAction>(), 0, 157, ClickHandlerMode.Standard);
        case 158: return new CdtStateChange(CdtState.URing, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 158, ClickHandlerMode.Disabled);
        case 159: return new CdtStateChange(CdtState.UBusy, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 159, ClickHandlerMode.Inherit);
        case 160: return new CdtStateChange(CdtState.AllHeld, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 160, ClickHandlerMode.Inherit);
        case 161: return new CdtStateChange(CdtState.Initiated, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop, CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 161, ClickHandlerMode.Disabled);
        case 162: return new CdtStateChange(CdtState.Offline, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop, CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.Clear), Array.Empty<RingAction>(), 0, 162, ClickHandlerMode.Disabled);
        case 164: return new CdtStateChange(CdtState.UConferenceHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 164, ClickHandlerMode.Disabled);
        case 165: return new CdtStateChange(CdtState.UBusy, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 165, ClickHandlerMode.Standard);
        case 166: return new CdtStateChange(CdtState.AllHeld, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 166, ClickHandlerMode.Standard);
        case 167: return new CdtStateChange(CdtState.URing, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 167, ClickHandlerMode.Disabled);
        case 168: return new CdtStateChange(CdtState.PeerInitiated, new CdtTransitionAction[] { CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 168, ClickHandlerMode.Disabled);
        case 169: return new CdtStateChange(CdtState.Offline, new CdtTransitionAction[] { CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.Clear), Array.Empty<RingAction>(), 0, 169, ClickHandlerMode.Disabled);
        // From this rule on, the fifth constructor value is non-zero, which sets these rules apart
        // from the 0-valued rules above.
        case 171: return new CdtStateChange(CdtState.IConferenceHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 1, 171, ClickHandlerMode.Standard);
        case 173: return new CdtStateChange(CdtState.ITransferHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 1, 173, ClickHandlerMode.Standard);
        case 175: return new CdtStateChange(CdtState.AllBusy, new CdtTransitionAction[] { CdtTransitionAction.CanHold, CdtTransitionAction.CanConfHold, CdtTransitionAction.HsStop }, new CrAction(Cr.Stop, CrEvent.AutoRelease, CrUcid.None), Array.Empty<RingAction>(), 2, 175, ClickHandlerMode.Standard);
        case 176: return new CdtStateChange(CdtState.IRing, new CdtTransitionAction[] { CdtTransitionAction.HsStop }, new CrAction(Cr.Stop, CrEvent.AutoRelease, CrUcid.None), new RingAction[] { RingAction.StopRung, RingAction.PlayRingConfLeg1 }, 2, 176, ClickHandlerMode.Standard);
        case 177: return new CdtStateChange(CdtState.IHold, new CdtTransitionAction[] { CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 2, 177, ClickHandlerMode.Standard);
        case 178: return new CdtStateChange(CdtState.IHold, new CdtTransitionAction[] { CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 2, 178, ClickHandlerMode.Standard);
        case 179: return new CdtStateChange(CdtState.IHold, new CdtTransitionAction[] { CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 2, 179, ClickHandlerMode.Standard);
        case 180: return new CdtStateChange(CdtState.IConferenceHold, new CdtTransitionAction[] { CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 2, 180, ClickHandlerMode.Standard);
        case 182: return new CdtStateChange(CdtState.UBusy, new CdtTransitionAction[] { CdtTransitionAction.HsStart }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 3, 182, ClickHandlerMode.Standard);
        case 183: return new CdtStateChange(CdtState.UConferenceHold, new CdtTransitionAction[] { CdtTransitionAction.HsStart }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 3, 183, ClickHandlerMode.Disabled);
        case 184: return new CdtStateChange(CdtState.AllHeld, new CdtTransitionAction[] { CdtTransitionAction.CanHold, CdtTransitionAction.HsStart }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 3, 184, ClickHandlerMode.Standard);
        case 185: return new CdtStateChange(CdtState.AllBusy, new CdtTransitionAction[] { CdtTransitionAction.CanHold }, new CrAction(Cr.Event, CrEvent.Barge, CrUcid.None), Array.Empty<RingAction>(), 3, 185, ClickHandlerMode.Standard);
        case 186: return new CdtStateChange(CdtState.UConferenceHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 3, 186, ClickHandlerMode.Disabled);
        case 187: return new CdtStateChange(CdtState.UTransferHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 3, 187, ClickHandlerMode.Disabled);
        case 188: return new CdtStateChange(CdtState.AllHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 3, 188, ClickHandlerMode.Standard);
        case 189: return new CdtStateChange(CdtState.IHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 3, 189, ClickHandlerMode.Standard);
        case 190: return new CdtStateChange(CdtState.IHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 3, 190, ClickHandlerMode.Standard);
        case 192: return new CdtStateChange(CdtState.UBusy, new CdtTransitionAction[] { CdtTransitionAction.HsStart }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 4, 192, ClickHandlerMode.Standard);
        case 193: return new CdtStateChange(CdtState.UConferenceHold, new CdtTransitionAction[] { CdtTransitionAction.HsStart }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 4, 193, ClickHandlerMode.Disabled);
        case 194: return new CdtStateChange(CdtState.AllHeld, new CdtTransitionAction[] { CdtTransitionAction.CanHold, CdtTransitionAction.HsStart }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 4, 194, ClickHandlerMode.Standard);
        case 195: return new CdtStateChange(CdtState.AllBusy, new CdtTransitionAction[] { CdtTransitionAction.CanHold }, new CrAction(Cr.Event, CrEvent.Barge, CrUcid.None), Array.Empty<RingAction>(), 4, 195, ClickHandlerMode.Standard);
        case 196: return new CdtStateChange(CdtState.IHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 4, 196, ClickHandlerMode.Standard);
        case 197: return new CdtStateChange(CdtState.AllHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 4, 197, ClickHandlerMode.Standard);
        case 198: return new CdtStateChange(CdtState.UBusy, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 4, 198, ClickHandlerMode.Standard);
        case 199: return new CdtStateChange(CdtState.AllHeld, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 4, 199, ClickHandlerMode.Standard);
        case 200: return new CdtStateChange(CdtState.UConferenceHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 4, 200, ClickHandlerMode.Standard);
        // Returned for rule 0 and for any number without a case: the Invalid state, no actions, no
        // call-record entry, no ring action, zero in both numeric fields and a disabled click
        // handler. Rule number 0 in the result therefore always means no rule matched.
        default:
          return new CdtStateChange(
            CdtState.Invalid,
            Array.Empty<CdtTransitionAction>(),
            new CrAction(Cr.None, CrEvent.None, CrUcid.None),
            Array.Empty<RingAction>(),
            0,
            0,
            ClickHandlerMode.Disabled
            );
      }
    }
  }
}
