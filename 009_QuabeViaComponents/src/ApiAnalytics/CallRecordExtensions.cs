/*
 * Converts call-record data into strings and types. It serializes a record to JSON, turns the
 * flags of a state-machine record or event into a fixed label, builds "name(id)" peer lists from
 * sessions and conference strings, and classifies a recording file by the first three letters of
 * its name. The methods are independent of each other and share only the prefix constants below.
 */
namespace QuabeVia.Components.ApiAnalytics
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using DrameNix.Common.Models;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;

    using MineTra.Contracts.Gateway.Models;

    public static class CallRecordExtensions
    {

        /// <summary>
        /// Prefixes compared against the uppercased first three letters of a file name in
        /// ToCallRecordType.
        /// </summary>
        private const string Svc = "SVC";
        private const string Spk = "SPK";
        /// <summary>
        /// Although marked Obsolete, this prefix is still matched, so names starting with SDT still
        /// map to StandardCallRecording.
        /// </summary>
        [Obsolete]
        private const string Sdt = "SDT";
        private const string Icm = "ICM";
        private const string Hoot = "HOO";
        private const string Cdt = "CDT";

        /// <summary>
        /// Writes an indented JSON copy of the record, with property names converted to camelCase
        /// by the contract resolver.
        /// </summary>
        public static string ToJson(this CallRecordBase callRecord)
        {
            return JsonConvert.SerializeObject(
                callRecord,
                Formatting.Indented,
                new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() });
        }

        /// <summary>
        /// Checks the flags in a fixed order and returns the label of the first one that is set, so
        /// a record flagged as both start and stop gives "start". It returns an empty string when
        /// no flag is set.
        /// </summary>
        public static string GetCdtCallRecordString(
            this C9StateMachine.Cr callRecord)
        {
            if (callRecord.IsStart)
            {
                return "start";
            }

            if (callRecord.IsStop)
            {
                return "stop";
            }

            if (callRecord.IsPtt)
            {
                return "ptt";
            }

            if (callRecord.IsEvent)
            {
                return "event";
            }

            return string.Empty;
        }

        /// <summary>
        /// Keeps only sessions whose Mic is exactly "on" and whose Hold is not "on", using
        /// case-sensitive string equality, and formats each one as Uname(Uid). For example, Uname
        /// "ann" with Uid 7 gives "ann(7)".
        /// </summary>
        public static List<string> SessionUsersToPeers(this IEnumerable<Session> peers)
        {
            return peers.Where(
                p => p.Mic == "on" && p.Hold != "on").Select(
                p => $"{p.Uname}({p.Uid})").ToList();
        }

        /// <summary>
        /// Splits a semicolon-separated list and drops empty entries and the entry equal to the
        /// caller's own "Uname(Uid)". For example, "a(1);b(2);" with self b(2) gives ["a(1)"]. A
        /// null list returns null rather than an empty list, and a null self builds "()".
        /// </summary>
        public static List<string> ToConfUsers(
            this string confUsers,
            Session self)
        {
            var me = $"{self?.Uname}({self?.Uid})";
            return confUsers?.Split(new[] { ';' }).Where(p => !p.Equals(me) && !string.IsNullOrEmpty(p)).ToList();
        }

        /// <summary>
        /// The first matching flag wins, so order matters: IsBargeIn is tested before IsBarge, and
        /// IsConfHold and IsConf both give "Conf". Labels keep their mixed casing exactly as
        /// written. When no flag is set, the result is an empty string.
        /// </summary>
        public static string GetCdtCallRecordEventString(
            this C9StateMachine.CrEvent callRecordEvent)
        {
            if (callRecordEvent.IsGroupRingRelease)
            {
                return "GroupRingRelease";
            }

            if (callRecordEvent.IsUserRelease)
            {
                return "UserRelease";
            }

            if (callRecordEvent.IsAnswered)
            {
                return "Answered";
            }

            if (callRecordEvent.IsIncompleteRelease)
            {
                return "IncompleteRelease";
            }

            if (callRecordEvent.IsAutoRelease)
            {
                return "AutoRelease";
            }

            if (callRecordEvent.IsBargeIn)
            {
                return "BargeIn";
            }

            if (callRecordEvent.IsBarge)
            {
                return "Barge";
            }

            if (callRecordEvent.IsHold)
            {
                return "hold";
            }

            if (callRecordEvent.IsTranHold)
            {
                return "xfer";
            }

            if (callRecordEvent.IsConfHold || callRecordEvent.IsConf)
            {
                return "Conf";
            }

            if (callRecordEvent.IsConnect)
            {
                return "connect";
            }

            if (callRecordEvent.IsInitiated)
            {
                return "Initiated";
            }

            if (callRecordEvent.IsToggleDevice)
            {
                return "toggleDevice";
            }

            if (callRecordEvent.IsRecordingFileChange)
            {
                return "recFileChg";
            }

            if (callRecordEvent.IsRecordingStart)
            {
                return "RecordingStart";
            }

            if (callRecordEvent.IsRecordingStop)
            {
                return "RecordingStop";
            }

            if (callRecordEvent.IsBoxOnRelease)
            {
                return "BoxOnRelease";
            }

            if (callRecordEvent.IsPtt0)
            {
                return "ptt_0";
            }
            if (callRecordEvent.IsPtt1)
            {
                return "ptt_1";
            }
            if (callRecordEvent.IsPtt2)
            {
                return "ptt_2";
            }
            if (callRecordEvent.IsPtt3)
            {
                return "ptt_3";
            }

            if (callRecordEvent.IsAddConfLeg)
            {
                return "AddConfLeg";
            }

            if (callRecordEvent.IsConfFarEndUpdate)
            {
                return "ConfFarendUpdate";
            }

            return string.Empty;
        }

        public static CallRecordType ToCallRecordType(this string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return CallRecordType.None;
            }

            // Only the first three letters of the name, uppercased, decide the type, so
            // "spk_123.mp4" maps to Speakerphone. A name shorter than three characters maps to
            // None.
            switch (Path.GetFileNameWithoutExtension(fileName).PadRight(3).Substring(0, 3).ToUpper())
            {
                case CallRecordExtensions.Spk:
                    return CallRecordType.Speakerphone;
                case CallRecordExtensions.Svc:
                    return CallRecordType.ServiceObserving;
                case CallRecordExtensions.Hoot:
                    return CallRecordType.Hoot;
                case CallRecordExtensions.Icm:
                    return CallRecordType.Icm;
                case CallRecordExtensions.Sdt:
                    return CallRecordType.StandardCallRecording;
                case CallRecordExtensions.Cdt:
                    return CallRecordType.CdtCallRecording;
            }

            // Reached when the prefix matches none of the constants, for example "abc.wav".
            return CallRecordType.None;
        }
    }
}
