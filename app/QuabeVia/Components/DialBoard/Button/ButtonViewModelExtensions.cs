/*
 * Extension helpers that classify the Sessions of a SocketObject relative to the caller's own
 * session me, using its group id Gid, firm name Fname and user name Unamef, plus the numeric CType
 * and whether Pid contains "c9conf". Gateway lookups match Fname "GATEWAY", the shared checks look
 * for a "LinuxConf" session of a given CType, and peer queries test Ch, Hold, Pri and Mic against
 * the string constants. The methods returning IEnumerable are lazy LINQ queries; the two
 * ToBatchSubscribeItem overloads build SubscribeItem requests from a button or an appearance
 * model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Models;
using C9CallTypes.Pbx.Contracts;

namespace QuabeVia.Components.DialBoard.Button
{
    public static class ButtonViewModelExtensions
    {
        public const string GATEWAY = "GATEWAY";
        public const string LinuxConf = "LinuxConf";
        public const string C9_CONF = "c9conf";
        /// <summary>
        /// HoldOn and MicOn share the value "on" but are matched against different session fields.
        /// </summary>
        public const string HoldOn = "on";
        public const string Active = "active";
        public const string PrivacyOn = "pon";
        public const string MicOn = "on";
        public const string MicMuted = "muted";

        /// <summary>
        /// Prefers a CType 7 session in me's group, with string equality on Gid; falls back to the
        /// first session named GATEWAY in any case that is not CType 7; returns null when neither
        /// exists.
        /// </summary>
        public static Session GatewaySession(this SocketObject socketObject, Session me)
        {
            var returnSession =
                socketObject.Sessions.FirstOrDefault(s => s.CType == 7 && s.Gid == me.Gid);
            if (returnSession != null) return returnSession;

            returnSession = socketObject.Sessions.FirstOrDefault(s =>
                string.Equals(s.Fname, GATEWAY, StringComparison.InvariantCultureIgnoreCase) &&
                s.CType != 7);
            return returnSession;
        }

        /// <summary>
        /// Lazy: the filter runs at enumeration, against Sessions as it is then.
        /// </summary>
        public static IEnumerable<Session> NonGatewaySessions(this SocketObject socketObject)
        {
            return socketObject.Sessions.Where(s =>
                !string.Equals(s.Fname, GATEWAY, StringComparison.InvariantCultureIgnoreCase) &&
                s.CType != 7);
        }

        /// <summary>
        /// A null socketObject gives an empty string; otherwise the channelized name when it is
        /// non-empty, else RecFilename as it stands.
        /// </summary>
        public static string RecordingFileName(this SocketObject socketObject)
        {
            if (socketObject == null)
            {
                return string.Empty;
            }

            return string.IsNullOrEmpty(socketObject.RecFilenameChannelized)
                ? socketObject.RecFilename
                : socketObject.RecFilenameChannelized;
        }

        public static IEnumerable<Session> PeersSharedGateway(this SocketObject socketObject, Session me)
        {
            // && binds tighter than ||, so two cases match: a non-conference, non-CType-7 session
            // of another user with me's Gid and Fname, or a CType 7 session of another user with
            // me's Gid and Fname whose Ch is "active" and Mic is "muted"; the second case does not
            // check Pid.
            return socketObject.Sessions.Where(s =>
                s.Pid.Contains(C9_CONF) == false &&
                s.CType != 7 &&
                s.Unamef.Equals(me.Unamef, StringComparison.InvariantCultureIgnoreCase) == false &&
                s.Gid != null &&
                s.Gid.Equals(me.Gid) &&
                s.Fname.Equals(me.Fname) ||
                s.CType == 7 &&
                s.Unamef.Equals(me.Unamef, StringComparison.InvariantCultureIgnoreCase) == false &&
                s.Gid != null &&
                s.Gid.Equals(me.Gid) &&
                s.Fname.Equals(me.Fname) && s.Ch.Equals(Active) && s.Mic.Equals(MicMuted));
        }

        /// <summary>
        /// Other users (Unamef compared case-insensitively) in me's group and firm, skipping
        /// sessions whose Pid contains "c9conf"; Fname is compared case-sensitively, and Pid,
        /// Unamef and Fname must be non-null on every session.
        /// </summary>
        public static IEnumerable<Session> Peers(this SocketObject socketObject, Session me)
        {
            return socketObject.Sessions.Where(s =>
                s.Pid.Contains(C9_CONF) == false &&
                s.Unamef.Equals(me.Unamef, StringComparison.InvariantCultureIgnoreCase) == false &&
                s.Gid != null &&
                s.Gid.Equals(me.Gid) &&
                s.Fname.Equals(me.Fname));
        }

        /// <summary>
        /// Same peer filter as Peers; true when any peer's Ch is exactly "active" and its Hold is
        /// exactly "on".
        /// </summary>
        public static bool PeersHold(this SocketObject socketObject, Session me)
        {
            return socketObject.Sessions.Where(s =>
                    s.Pid.Contains(C9_CONF) == false &&
                    s.Unamef.Equals(me.Unamef, StringComparison.InvariantCultureIgnoreCase) == false &&
                    s.Gid != null &&
                    s.Gid.Equals(me.Gid) &&
                    s.Fname.Equals(me.Fname))
                .ToList()
                .Any(p => p.Ch.Equals(Active) && p.Hold.Equals(HoldOn));
        }

        /// <summary>
        /// Same peer filter as Peers; true when any peer's Ch is exactly "active" and its Pri is
        /// exactly "pon".
        /// </summary>
        public static bool PeersPrivate(this SocketObject socketObject, Session me)
        {
            return socketObject.Sessions.Where(s =>
                    s.Pid.Contains(C9_CONF) == false &&
                    s.Unamef.Equals(me.Unamef, StringComparison.InvariantCultureIgnoreCase) == false &&
                    s.Gid != null &&
                    s.Gid.Equals(me.Gid) &&
                    s.Fname.Equals(me.Fname))
                .ToList()
                .Any(p => p.Ch.Equals(Active) && p.Pri.Equals(PrivacyOn));
        }

        /// <summary>
        /// Groups as (non-null Gid that differs from me's) OR (Fname that differs from me's), so a
        /// session with a null Gid still matches when its firm differs.
        /// </summary>
        public static IEnumerable<Session> FarEndUserSessions(this SocketObject socketObject, Session me)
        {
            return socketObject.Sessions.Where(s => s.Pid.Contains(C9_CONF) == false && (s.Gid != null &&
                                                                                         s.Gid.Equals(me.Gid) == false ||
                                                                                         s.Fname.Equals(me.Fname) == false));
        }

        /// <summary>
        /// Non-conference CType 7 sessions that share me's Gid.
        /// </summary>
        public static IEnumerable<Session> FarEndUserSharedGatewaySessions(this SocketObject socketObject, Session me)
        {
            return socketObject.Sessions.Where(s => s.Pid.Contains(C9_CONF) == false &&
                                                    (s.Gid != null && s.Gid.Equals(me.Gid)
                                                     && s.CType.Equals(7)));
        }

        /// <summary>
        /// Non-conference sessions with a non-null Gid other than me's that are not CType 7.
        /// </summary>
        public static IEnumerable<Session> FarEndUserSharedC9Sessions(this SocketObject socketObject, Session me)
        {
            return socketObject.Sessions.Where(s => s.Pid.Contains(C9_CONF) == false &&
                                                    (s.Gid                         != null             &&
                                                     s.Gid.Equals(me.Gid) == false &&
                                                     s.CType.Equals(7) == false));
        }

        /// <summary>
        /// Unlike the other filters, returns a materialized list, gives an empty one for a null
        /// socketObject or Sessions, and accepts a null me.
        /// </summary>
        public static List<FarEndUserInformation> EndUsersAr(this SocketObject socketObject, Session me)
        {
            if (socketObject == null || socketObject.Sessions == null)
            {
                return new List<FarEndUserInformation>();
            }
            
            // Keeps other users with a non-null Uname, Mic "on" in any case and CType neither 7
            // nor 6; GroupId parses Gid, so "42" gives 42 and a null or non-numeric Gid gives -1.
            return socketObject.Sessions.Where(x => !string.Equals(x.Unamef, me?.Unamef, StringComparison.InvariantCultureIgnoreCase) &&
                                                    x.Uname != null                                                                    &&
                                                    string.Equals(x.Mic, MicOn, StringComparison.InvariantCultureIgnoreCase) &&
                                                    x.CType != 7 &&
                                                    x.CType != 6)
                               .Select(e => new FarEndUserInformation
                               {
                                   Name      = e.Uname,
                                   GroupId   = (int.TryParse(e.Gid, out var result)) ? result : -1,
                                   FirmName = e.Fname,
                               }).ToList();
        }

        /// <summary>
        /// True when some LinuxConf session, in any case, has CType 5 and some CType 7 session
        /// shares me's Gid; the second test is the same one GatewaySession tries first.
        /// </summary>
        public static bool IsSharedGateway(this SocketObject socketObject, Session me)
        {
            var hasLinux          = socketObject.Sessions.Any(s => string.Equals(LinuxConf, s.Fname, StringComparison.InvariantCultureIgnoreCase) && s.CType == 5);
            var hasVonageSharers = socketObject.Sessions.Any(s => s.CType == 7 && s.Gid == me.Gid);

            return hasLinux && hasVonageSharers;
        }

        /// <summary>
        /// Like IsSharedGateway, but the LinuxConf session must have CType 4, and any CType 7
        /// session counts regardless of group.
        /// </summary>
        public static bool IsSharedC9(this SocketObject socketObject, Session me)
        {
            var hasLinux  = socketObject.Sessions.Any(s => string.Equals(LinuxConf, s.Fname, StringComparison.InvariantCultureIgnoreCase) && s.CType == 4);
            var hasC9Users = socketObject.Sessions.Any(s => s.CType == 7);

            return hasLinux && hasC9Users;
        }

        /// <summary>
        /// Copies the button's C9RefNum, Button.GroupId and Volume; dialNum defaults to an empty
        /// string.
        /// </summary>
        public static SubscribeItem ToBatchSubscribeItem(this ButtonViewModel buttonViewModel, bool audioHistoryEnabled, string dialNum = "")
        {
            return new SubscribeItem()
            {
                C9Ref               = buttonViewModel.C9RefNum,
                ButtonGroupId       = buttonViewModel.Button.GroupId,
                Volume              = buttonViewModel.Volume,
                EnableAudioHistory  = audioHistoryEnabled,
                DialNum             = dialNum
            };
        }
        /// <summary>
        /// Appearance overload: fixes the group at 0, turns audio history off and leaves DialNum
        /// empty.
        /// </summary>
        public static SubscribeItem ToBatchSubscribeItem(this C9CallTypes.CloudDialTone.Contracts.ICdtExtensionAppearanceModel appearance)
        {
            return new SubscribeItem()
            {
                C9Ref = appearance.C9RefNum,
                ButtonGroupId = 0,
                Volume = appearance.Volume,
                EnableAudioHistory = false,
                DialNum = string.Empty
            };
        }
    }
}
