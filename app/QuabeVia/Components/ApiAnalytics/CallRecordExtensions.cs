/*
 * Static helpers that turn call records and related objects into the strings and enum values used
 * by call record uploads. They cover JSON serialization, event and state names, peer and
 * conference user lists, and a record type read from a file name prefix. The methods share no
 * state; the private constants are the three-letter prefixes matched by ToCallRecordType.
 */
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.Models;
using C9StateMachine;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace QuabeVia.Components.ApiAnalytics
{
    public static class CallRecordExtensions
    {
        /// <summary>
        /// Compared against the uppercased first three characters of a file name.
        /// </summary>
        private const string Svc = "SVC";
        private const string Spk = "SPK";

        [System.Obsolete]
        private const string Sdt = "SDT";

        private const string Icm = "ICM";
        private const string Hoot = "HOO";
        private const string Cdt = "CDT";

        /// <summary>
        /// CallRecord to Json, using Newtonsoft (as we have Newtonsoft handling special cases we want to ignore)
        /// </summary>
        /// <returns>Json</returns>
        public static string ToJson(this CallRecordBase callRecord)
        {
            // Produces indented, camel-cased JSON; this becomes the callRecord part of the
            // multipart upload.
            return JsonConvert.SerializeObject(callRecord,
                Formatting.Indented, new JsonSerializerSettings
                {
                    ContractResolver = new CamelCasePropertyNamesContractResolver(),
                });
        }

        public static string GetCdtCallRecordString(this Cr callRecord)
        {
            // Flags are tested in a fixed order and the first true one wins: a record with both
            // IsStart and IsStop gives "start". No flag set gives an empty string.
            if (callRecord.IsStart)
                return "start";
            if (callRecord.IsStop)
                return "stop";
            if (callRecord.IsPtt)
                return "ptt";
            if (callRecord.IsEvent)
                return "event";
            return string.Empty;
        }

        public static List<string> SessionUsersToPeers(this IEnumerable<Session> peers)
        {
            // Keeps only sessions with Mic exactly "on" and Hold not "on", formatted as name(id):
            // Uname "a" with Uid "7" gives "a(7)".
            return peers.Where(p => p.Mic == "on" && p.Hold != "on").Select(p => $"{p.Uname}({p.Uid})").ToList();
        }

        public static List<string> ToConfUsers(this string confUsers, Session self)
        {
            // Builds the caller's own entry in the same name(id) form; a null self gives "()".
            var me = $"{self?.Uname}({self?.Uid})";
            // Splits on ';' and drops empty parts and exact, case-sensitive matches of self:
            // "a(1);b(2);" with self a(1) gives ["b(2)"]. Null input returns null.
            return confUsers?.Split(';').Where(p => !p.Equals(me) && !string.IsNullOrEmpty(p)).ToList();
        }

        public static string GetCdtCallRecordEventString(this CrEvent callRecordEvent)
        {
            // The first true flag wins, so the order decides the result when several flags are
            // set. IsConfHold and IsConf share "Conf", and no flag set gives an empty string.
            if (callRecordEvent.IsGroupRingRelease)
                return "GroupRingRelease";
            if (callRecordEvent.IsUserRelease)
                return "UserRelease";
            if (callRecordEvent.IsAnswered)
                return "Answered";
            if (callRecordEvent.IsIncompleteRelease)
                return "IncompleteRelease";
            if (callRecordEvent.IsAutoRelease)
                return "AutoRelease";
            if (callRecordEvent.IsBargeIn)
                return "BargeIn";
            if (callRecordEvent.IsBarge)
                return "Barge";
            if (callRecordEvent.IsHold)
                return "hold";
            if (callRecordEvent.IsTranHold)
                return "xfer";
            if (callRecordEvent.IsConfHold || callRecordEvent.IsConf)
                return "Conf";
            if (callRecordEvent.IsConnect)
                return "connect";
            if (callRecordEvent.IsInitiated)
                return "Initiated";
            if (callRecordEvent.IsToggleDevice)
                return "toggleDevice";
            if (callRecordEvent.IsRecordingFileChange)
                return "recFileChg";
            if (callRecordEvent.IsRecordingStart)
                return "RecordingStart";
            if (callRecordEvent.IsRecordingStop)
                return "RecordingStop";
            if (callRecordEvent.IsBoxOnRelease)
                return "BoxOnRelease";
            if (callRecordEvent.IsPtt0)
                return "ptt_0";
            if (callRecordEvent.IsPtt1)
                return "ptt_1";
            if (callRecordEvent.IsPtt2)
                return "ptt_2";
            if (callRecordEvent.IsPtt3)
                return "ptt_3";
            if (callRecordEvent.IsAddConfLeg)
                return "AddConfLeg";
            if (callRecordEvent.IsConfFarEndUpdate)
                return "ConfFarendUpdate";
            return string.Empty;
        }

        public static CallRecordType ToCallRecordType(this string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return CallRecordType.Undefined;

            // A name without its extension shorter than three characters gives Undefined. The match
            // ignores case, e.g. "svc_123.mp4" gives "SVC" and Ringdown.
            var crType = Path.GetFileNameWithoutExtension(fileName).PadRight(3).Substring(0, 3).ToUpper();

            switch (crType)
            {
                case Spk:
                    return CallRecordType.Shoutdown;
                case Svc:
                    return CallRecordType.Ringdown;
                case Hoot:
                    return CallRecordType.LargeHoot;
                case Icm:
                    return CallRecordType.Intercom;
                // The obsolete prefix still maps here, so such file names keep resolving to
                // Clicktocall.
                case Sdt:
                    return CallRecordType.Clicktocall;
                case Cdt:
                    return CallRecordType.CloudDialTone;
            }

            // Unmatched prefixes, including those padded to three characters with spaces, give
            // Undefined.
            return CallRecordType.Undefined;
        }
    }
}
