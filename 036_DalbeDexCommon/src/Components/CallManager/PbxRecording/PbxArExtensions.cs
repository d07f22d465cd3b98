/*
 * Translates call start actions and stop reasons into PbxAr activity-record events, and classifies
 * single events. PbxRecordingService sends every event that ToStartArEvents returns, in list
 * order, when a call starts, and the one from ToStopArEvent when it stops. An empty list or a null
 * result makes it log an error instead of sending, except for the stop reasons it treats as
 * expected. CheckArEvent is a standalone predicate on one event.
 */
using System.Collections.Generic;
using DalbeDex.Common.Models;
using DrameNix.Common.Models;

namespace DalbeDex.Common.Components.CallManager.PbxRecording
{
    public static class PbxArExtensions
    {
        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, each Cr == start test pairs only with its own
        /// event. Any connect passes, whatever its CrEvent. offHold, offHoldXfer, offHoldConf,
        /// Answered and FarEndXfer pass whatever their Cr. recFileChg, toggleDevice, BargeIn, hold
        /// and FarEndOffHold pass only with Cr start.
        /// </summary>
        public static bool CheckArEvent(this PbxAr pbxAr)
        {
            if (
                pbxAr.Cr == "connect" ||
                pbxAr.Cr == "start" && pbxAr.CrEvent == "recFileChg" ||
                pbxAr.CrEvent == "offHold" ||
                pbxAr.CrEvent == "offHoldXfer" ||
                pbxAr.CrEvent == "offHoldConf" ||
                pbxAr.CrEvent == "Answered" ||
                pbxAr.CrEvent == "FarEndXfer" ||
                pbxAr.Cr == "start" && pbxAr.CrEvent == "toggleDevice" ||
                pbxAr.Cr == "start" && pbxAr.CrEvent == "BargeIn" ||
                pbxAr.Cr == "start" && pbxAr.CrEvent == "hold" ||
                pbxAr.Cr == "start" && pbxAr.CrEvent == "FarEndOffHold")
                return true;

            return false;
        }

        /// <summary>
        /// Initiated, transfer and conference starts yield two events, a start then a connect.
        /// Actions without a case, such as None, yield an empty list.
        /// </summary>
        public static List<PbxAr> ToStartArEvents(this CallStartAction startAction)
        {
            var arEvents = new List<PbxAr>();
            switch (startAction)
            {
                case CallStartAction.Initiated:
                    arEvents.Add(new PbxAr("start", "Initiated"));
                    arEvents.Add(new PbxAr("connect", "Initiated"));
                    break;
                case CallStartAction.BargeIn:
                    arEvents.Add(new PbxAr("start", "BargeIn"));
                    break;
                // AcceptIHold and Resume produce the same hold/offHold event, so the records
                // cannot tell them apart.
                case CallStartAction.AcceptIHold:
                    arEvents.Add(new PbxAr("hold", "offHold"));
                    break;
                case CallStartAction.AcceptUHold:
                    arEvents.Add(new PbxAr("start", "hold"));
                    break;
                case CallStartAction.InitiatedTransfer:
                    arEvents.Add(new PbxAr("start", "xfer"));
                    arEvents.Add(new PbxAr("connect", "xfer"));
                    break;
                case CallStartAction.InitiatedConference:
                    arEvents.Add(new PbxAr("start", "Conf"));
                    arEvents.Add(new PbxAr("connect", "Conf"));
                    break;
                case CallStartAction.Answered:
                    arEvents.Add(new PbxAr("start", "Answered"));
                    break;
                case CallStartAction.Resume:
                    arEvents.Add(new PbxAr("hold", "offHold"));
                    break;
                case CallStartAction.ResumeTransfer:
                    arEvents.Add(new PbxAr("hold", "offHoldXfer"));
                    break;
                case CallStartAction.ResumeConference:
                    arEvents.Add(new PbxAr("hold", "offHoldConf"));
                    break;

            }
            return arEvents;
        }

        /// <summary>
        /// NearEnded and SystemRelease share the UserRelease stop. Reasons without a case, such as
        /// Missed, Failed or CompletedElsewhere, return null, which the caller treats as having no
        /// stop event.
        /// </summary>
        public static PbxAr ToStopArEvent(this CallStopReasons callStopReason)
        {
            PbxAr arEvent = null;
            switch (callStopReason)
            {
                case CallStopReasons.NearEnded:
                case CallStopReasons.SystemRelease:
                    arEvent = new PbxAr("stop", "UserRelease");
                    break;
                case CallStopReasons.FarEnded:
                    arEvent = new PbxAr("stop", "AutoRelease");
                    break;
                case CallStopReasons.Hold:
                    arEvent = new PbxAr("hold", "onHold");
                    break;
                case CallStopReasons.TransferHold:
                    arEvent = new PbxAr("hold", "onHoldXfer");
                    break;
                case CallStopReasons.ConferenceHold:
                    arEvent = new PbxAr("hold", "onHoldConf");
                    break;
                case CallStopReasons.TransferRelease:
                    arEvent = new PbxAr("stop", "UserReleaseXfer");
                    break;
            }

            return arEvent;
        }
    }
}
