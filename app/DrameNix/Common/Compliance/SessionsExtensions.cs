/*
 * Builds semicolon-separated user lists from sessions, either of everyone present or only of those
 * whose Mic is "on". Each method returns an empty string for null sessions, and the talking lists
 * also do so when nobody qualifies. The overloads that take an off-net user add that user's name
 * or report talkers under it.
 */
using C9CallTypes.Intercom.Contracts.Services.UserService;
using MineTra.Contracts.Gateway.Models;
using System.Collections.Generic;
using System.Linq;
using MineTra.Contracts;

namespace DrameNix.Common.Compliance
{
public static class SessionsExtensions
    {
        public static string GetOnlineUsersString(this IEnumerable<Session> sessions)
        {
            if (sessions == null)
            {
                return string.Empty;
            }

            // Each session becomes name(uid), with an asterisk when Mic is exactly "on"; for A/1
            // talking and B/2 silent the result is "A(1)*;B(2)". DefaultIfEmpty makes an empty
            // input aggregate to null, which becomes an empty string.
            return sessions.Select(s => $"{s.Uname}({s.Uid})" + (string.Equals(s.Mic, "on") ? "*" : ""))
                .DefaultIfEmpty()
                .Aggregate((result, user) => $"{result};{user}") ?? string.Empty;
        }

        public static string GetOnlineUsersString(this IEnumerable<Session> sessions, IDynamicIntercomUser offNetUser)
        {
            if (sessions == null)
            {
                return string.Empty;
            }

            List<Session> sessionsAsList = sessions.ToList();
            Session gateway = sessionsAsList.GatewaySession();
            // No mic marker here; after the sessions, the off-net user's name is appended, or,
            // without one, the Uname of the session GatewaySession picks, which is then listed
            // twice in different forms.
            List<string> users = sessionsAsList.Select(s => $"{s.Uname}({s.Uid})").ToList();
            if (offNetUser != null)
            {
                users.Add(offNetUser.UserName);
            }
            else if (gateway != null)
            {
                users.Add(gateway.Uname);
            }

            return users.DefaultIfEmpty().Aggregate((result, user) => $"{result};{user}") ?? string.Empty;
        }

        public static string GetActiveUsersString(this IEnumerable<Session> sessions)
        {
            if (sessions == null)
            {
                return string.Empty;
            }

            List<string> talkingUsers = sessions.Where(s => string.Equals(s.Mic, "on")).Select(x => x.Uname).ToList();

            if (!talkingUsers.Any())
            {
                return string.Empty;
            }

            return talkingUsers.Aggregate((result, user) => $"{result};{user}");
        }

        public static string GetActiveUsersString(this IEnumerable<Session> sessions, IDynamicIntercomUser offNetUser)
        {
            if (sessions == null)
            {
                return string.Empty;
            }

            // When an off-net user is given, every talking session is reported under that user's
            // name, so two talking sessions give "X;X"; a null UserName falls back to each
            // session's Uname.
            List<string> talkingUsers = sessions.Where(s => string.Equals(s.Mic, "on")).Select(s => offNetUser?.UserName ?? s.Uname).ToList();
            if (!talkingUsers.Any())
            {
                return string.Empty;
            }

            return talkingUsers.Aggregate((result, user) => $"{result};{user}");
        }
    }
}
