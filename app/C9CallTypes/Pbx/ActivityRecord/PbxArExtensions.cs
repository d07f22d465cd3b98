/*
 * Defines the (Cr, CrEvent) string pair that labels an activity record event, and maps call
 * lifecycle values onto such pairs. ToStartArEvents turns a start action into one or two pairs,
 * and ToStopArEvent turns a stop reason into at most one pair. CheckArEvent decides which pairs
 * may carry recording file details when ArNotes formats its line. All comparisons are exact and
 * case-sensitive, so a pair passes only if its spelling matches the checked strings.
 */
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using System.Collections.Generic;

namespace C9CallTypes.Pbx.ActivityRecord
{
    public class PbxAr
    {
        public PbxAr(string cr, string crEvent)
        {
            Cr = cr;
            CrEvent = crEvent;
        }

        public string Cr { get; }

        public string CrEvent { get; }
    }

    public static class PbxArExtensions
    {
        /// <summary>
        /// A check to see if the event is allowed to be appended with recording information.
        /// </summary>
        public static bool CheckArEvent(this PbxAr pbxAr)
        {
            if (string.Equals(pbxAr.Cr, "connect"))
            {
                return true;
            }
            else if (string.Equals(pbxAr.Cr, "start") && string.Equals(pbxAr.CrEvent, "recFileChg"))
            {
                return true;
            }
            else if (string.Equals(pbxAr.CrEvent, "offHold") ||
                     string.Equals(pbxAr.CrEvent, "offHoldXfer") ||
                     string.Equals(pbxAr.CrEvent, "offHoldConf") ||
                     string.Equals(pbxAr.CrEvent, "Answered")||
                     string.Equals(pbxAr.CrEvent, "FarEndXfer"))
            {
                return true;
            }
            else if (string.Equals(pbxAr.Cr, "start") && string.Equals(pbxAr.CrEvent, "toggleDevice"))
            {
                return true;
            }
            else if (string.Equals(pbxAr.Cr, "start") &&
                (string.Equals(pbxAr.CrEvent, "BargeIn") ||
                string.Equals(pbxAr.CrEvent, "hold") ||
                string.Equals(pbxAr.CrEvent, "FarEndOffHold")))
            {
                return true;
            }
            return false;
        }

        #region Start

        public static List<PbxAr> ToStartArEvents(this CallStartAction startAction)
        {
            var startEvents = new List<PbxAr>();
            // Any action without a case returns an empty list, never null. For two-entry actions
            // the start pair comes first, then the connect pair.
            switch (startAction)
            {
                case CallStartAction.Dialling:
                    startEvents.Add(new PbxAr("start", "Initiated"));
                    startEvents.Add(new PbxAr("connect", "Initiated"));
                    break;
                case CallStartAction.BargeIn:
                    startEvents.Add(new PbxAr("start", "BargeIn"));
                    break;
                case CallStartAction.Hold:
                    // Hold and FarEndOffHold both produce the identical ("hold","offHold") pair,
                    // while OffHold produces ("start","hold").
                    startEvents.Add(new PbxAr("hold", "offHold"));
                    break;
                case CallStartAction.OffHold:
                    startEvents.Add(new PbxAr("start", "hold"));
                    break;
                case CallStartAction.Transfer:
                    startEvents.Add(new PbxAr("start", "xfer"));
                    startEvents.Add(new PbxAr("connect", "xfer"));
                    break;
                case CallStartAction.Conference:
                    startEvents.Add(new PbxAr("start", "Conf"));
                    startEvents.Add(new PbxAr("connect", "Conf"));
                    break;
                case CallStartAction.Answered:
                    startEvents.Add(new PbxAr("start", "Answered"));
                    break;
                case CallStartAction.FarEndOffHold:
                    startEvents.Add(new PbxAr("hold", "offHold"));
                    break;
                case CallStartAction.FarEndOffHoldXfer:
                    startEvents.Add(new PbxAr("hold", "offHoldXfer"));
                    break;
                case CallStartAction.FarEndOffHoldConf:
                    startEvents.Add(new PbxAr("hold", "offHoldConf"));
                    break;
            }
            return startEvents;
        }

        #endregion

        #region Stop events

        public static PbxAr ToStopArEvent(this CallStopReasons callStopReason)
        {
            // Any stop reason without a case returns null, so callers must check the result before
            // using it. EndCall and HangUp map to the same UserRelease pair.
            PbxAr stopArEvent = null;

            // Check end reason.
            switch (callStopReason)
            {
                case CallStopReasons.EndCall:
                case CallStopReasons.HangUp:
                    stopArEvent = new PbxAr("stop", "UserRelease");
                    break;

                case CallStopReasons.Timeout:
                    stopArEvent = new PbxAr("stop", "AutoRelease");
                    break;

                case CallStopReasons.Hold:
                    stopArEvent = new PbxAr("hold", "onHold");
                    break;

                case CallStopReasons.Command_Transfer:
                    stopArEvent = new PbxAr("hold", "onHoldXfer");
                    break;

                case CallStopReasons.Command_Conference:
                    stopArEvent = new PbxAr("hold", "onHoldConf");
                    break;

                case CallStopReasons.Command_TransferComplete:
                    stopArEvent = new PbxAr("stop", "UserReleaseXfer");
                    break;
            }

            return stopArEvent;
        }

        #endregion
    }
}
