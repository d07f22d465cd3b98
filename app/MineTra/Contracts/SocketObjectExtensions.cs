/*
 * Reads state out of a SocketObject and its list of Session entries. Single-session predicates
 * compare a session's string fields with fixed tokens and return false for a null session. The
 * list helpers filter or pick sessions with LINQ and return null rather than an empty sequence
 * when given null. Higher-level helpers combine these to find a user's session by name, that
 * user's audio device, the other conference members, the recording mode and the gateway session
 * for ring-down and shout-down calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MineTra.Contracts.Gateway.Models;

namespace MineTra.Contracts
{
  public static class SocketObjectExtensions
  {
    /// <summary>
    /// Uids that ExcludeVirtualUsers treats as virtual users; they are the same numbers as the
    /// three UID constants below.
    /// </summary>
    private static readonly int[] VIRTUAL_USERS = { 1, 2, 3 };

    // Session
    private const string ChannelActive = "active";
    private const string MicOn = "on";
    private const string MicMute = "on";
    private const string FarendMute = "true";
    private const string HoldOn = "on";
    private const string Gateway = "GATEWAY";
    private const string PbxGatewayPidStart = "GATEWAYPBX";
    private const string GatewayConf = "LinuxConf";
    private const string DeviceMic = "mic";
    private const string DeviceLhs = "lhs";
    private const string DeviceRhs = "rhs";
    private const string PrivacyOn = "pon";
    private const string PrivacyOff = "poff";
    private const string REMOTE_ON = "true";
    private const string EST = "true";
    private const string ConferenceHold = "hconf";
    private const string TransferHold = "hxfer";

    const int REMOTE_UID = 1;
    const int DIALED_IN_UID = 2;
    const int REMOTE_DIALED_IN_UID = 3;

    public static bool IsMicOn(this Session session)
    {
      // The match ignores case, and a null session or null Mic field compares unequal, giving
      // false.
      return String.Equals(session?.Mic, MicOn, StringComparison.InvariantCultureIgnoreCase);
    }

    public static bool IsBoxOn(this Session session)
    {
      return session?.BoxOn ?? false;
    }

    public static bool IsHoldOn(this Session session)
    {
      // Unlike most predicates here, this comparison is ordinal and case-sensitive, so "ON" does
      // not count as hold; the two hold predicates below also require an exact match.
      return String.Equals(session?.Hold, HoldOn);
    }

    public static bool IsConferenceHold(this Session session)
    {
      return String.Equals(session?.Hold, ConferenceHold);
    }

    public static bool IsTransferHold(this Session session)
    {
      return String.Equals(session?.Hold, TransferHold);
    }

    // will exclude user
    public static List<string> GetConfUsers(this SocketObject so, string username)
    {
      // Finds the user through MatchUserSession, which matches on Unamef, but builds the exclusion
      // token from Uname and Uid, giving a form such as "alice(5)".
      Session userSession = so?.Sessions.MatchUserSession(username);

      var User = $"{userSession?.Uname}({userSession?.Uid})";

      Session confSession = so?.Sessions.ConferenceSession();
      string users = confSession?.AUserInConf;

      // Splits the conference list on semicolons and drops the user's own token and any empty
      // entries: "alice(5);bob(7);" for user alice with Uid 5 gives ["bob(7)"]. With no conference
      // session or no list the result is null rather than empty, and if the user has no session
      // the token is "()", so nobody is removed.
      return users
              ?.Split(';')
              .Where(p => !p.Equals(User) && !String.IsNullOrEmpty(p))
              .ToList<string>();
    }

    public static bool IsChannelActive(this Session session)
    {
      return String.Equals(session?.Ch, ChannelActive, StringComparison.InvariantCultureIgnoreCase);
    }

    public static bool IsEst(this Session session)
    {
      return String.Equals(session?.Est, EST, StringComparison.InvariantCultureIgnoreCase);
    }

    public static bool IsPrivateOn(this Session session)
    {
      return String.Equals(session?.Pri, PrivacyOn, StringComparison.InvariantCultureIgnoreCase);
    }

    public static bool IsMuteOn(this Session session)
    {
      return String.Equals(session?.Mute, MicMute, StringComparison.InvariantCultureIgnoreCase);
    }

    public static bool IsFarendMuteOn(this Session session)
    {
      return String.Equals(session?.FarendMute, FarendMute, StringComparison.InvariantCultureIgnoreCase);
    }

    public static bool IsGatewaySession(this Session session)
    {
      // A session counts as the gateway either by its Fname or by a Pid that starts with the PBX
      // gateway prefix, both compared without regard to case.
      return
        String.Equals(session?.Fname, Gateway, StringComparison.InvariantCultureIgnoreCase)
        || (session?.Pid?.StartsWith(PbxGatewayPidStart, StringComparison.InvariantCultureIgnoreCase)
        ?? false);
    }

    public static bool IsConferenceSession(this Session session)
    {
      return String.Equals(session?.Fname, GatewayConf, StringComparison.InvariantCultureIgnoreCase);
    }

    // compare the session uname to the configured user name
    public static bool IsMatchUser(this Session session, string userName)
    {
      // A null or empty userName never matches, even against a session whose Unamef is also empty.
      return (
        String.Equals(session?.Unamef, userName, StringComparison.InvariantCultureIgnoreCase)
        && (!String.IsNullOrEmpty(userName))
        );
    }



    // session for the conference
    public static Session ConferenceSession(this IEnumerable<Session> sessions)
    {
      // Returns the first match in the list's order, or null when nothing matches or the list is
      // null.
      return sessions?.FirstOrDefault(IsConferenceSession);
    }

    // session for the gateway
    public static Session GatewaySession(this IEnumerable<Session> sessions)
    {
      return sessions?.FirstOrDefault(IsGatewaySession);
    }

    // session for the username
    public static Session MatchUserSession(this IEnumerable<Session> sessions, string userName)
    {
      return sessions?.FirstOrDefault(s => s.IsMatchUser(userName));
    }

    public static IEnumerable<Session> ExcludeUser(this IEnumerable<Session> sessions, string userName)
    {
      // The exclude and filter helpers return lazy Where sequences, so the predicate runs again on
      // every enumeration and reflects later changes to the list; a null list gives null.
      return sessions?.Where(s => s.IsMatchUser(userName) == false);
    }

    public static IEnumerable<Session> ExcludeGateway(this IEnumerable<Session> sessions)
    {
      return sessions?.Where(s => s.IsGatewaySession() == false);
    }

    public static IEnumerable<Session> ExcludeConference(this IEnumerable<Session> sessions)
    {
      return sessions?.Where(s => s.IsConferenceSession() == false);
    }

    public static IEnumerable<Session> ExcludeVirtualUsers(this IEnumerable<Session> sessions)
    {
      // Compares Uid with 1, 2 and 3 only.
      return sessions?.Where(s => VIRTUAL_USERS.Contains(s.Uid) == false);
    }

    public static IEnumerable<Session> MicOnSessions(this IEnumerable<Session> sessions)
    {
      return sessions?.Where(IsMicOn);
    }

    // user mic on and hold off
    public static IEnumerable<Session> MicOnHoldOffSessions(this IEnumerable<Session> sessions)
    {
      // Hold off means Hold is not exactly "on", so sessions on conference or transfer hold still
      // pass.
      return sessions?.Where(s => s.IsMicOn() && s.IsHoldOn()==false);
    }

    public static string UnsupervisedConferenceId(this Session session)
    {
      return session?.MeetingId;
    }

    public static string RemoteInfo(this Session session)
    {
      return session?.Rinfo;
    }

    public static IEnumerable<Session> ChannelActiveSessions(this IEnumerable<Session> sessions)
    {
      return sessions?.Where(IsChannelActive);
    }

    public static bool? Exists(this Session session)
    {
      // Never returns null despite the nullable type; it is true exactly when the session
      // reference is set.
      return session != null;
    }

    public static bool IsRecordingChannelized(this SocketObject socketObject)
    {
      // Dereferences socketObject directly, so a null argument throws NullReferenceException,
      // whereas GetRecordingChannelizedMode treats null as None.
      return (string.IsNullOrEmpty(socketObject.RecFilenameChannelized) == false);
    }

    public static bool IsRecordingMultiChannel(this SocketObject socketObject)
    {
      return (string.IsNullOrEmpty(socketObject.RecFilename) == false);
    }

    public static RecordingChannelizedMode GetRecordingChannelizedMode(this SocketObject socketObject)
    {
      // Channelized wins when both file names are set; MultiChannel is returned only when
      // RecFilename alone is set.
      if (string.IsNullOrEmpty(socketObject?.RecFilenameChannelized) == false)
      {
        return RecordingChannelizedMode.Channelized;
      }
      else if (string.IsNullOrEmpty(socketObject?.RecFilename) == false)
      {
        return RecordingChannelizedMode.MultiChannel;
      }
      else
      {
        return RecordingChannelizedMode.None;
      }
    }

    public static AudioDeviceTarget GetDeviceOf(this SocketObject so, string username)
    {
      // Returns None when the object is null, has no sessions or has no session for the user.
      Session session = so?.Sessions.MatchUserSession(username);

      if (session == null) return AudioDeviceTarget.None;

      return session.GetDeviceFromSession();
    }

    public static AudioDeviceTarget GetDeviceFromSession(this Session session)
    {
      // Dev is compared without regard to case with "mic", "lhs" and "rhs", and any other value
      // gives None; a null session throws.
      if (String.Equals(session.Dev, DeviceMic, StringComparison.InvariantCultureIgnoreCase))
        return AudioDeviceTarget.Mic;
      if (String.Equals(session.Dev, DeviceLhs, StringComparison.InvariantCultureIgnoreCase))
        return AudioDeviceTarget.LeftHandset;
      if (String.Equals(session.Dev, DeviceRhs, StringComparison.InvariantCultureIgnoreCase))
        return AudioDeviceTarget.RightHandset;
      return AudioDeviceTarget.None;
    }


    /// <summary>
    /// will not include gateway
    /// </summary>
    /// <param name="so"></param>
    /// <returns></returns>
    public static IEnumerable<Session> GetShoutDownRingDownValidSessions(this SocketObject so)
    {
      // A null object or null session list gives an empty array. Otherwise only sessions whose
      // Fname is "GATEWAY" are excluded, not those with the PBX Pid prefix that IsGatewaySession
      // also accepts, and every session whose CType is RingDown is left out.
      if (so == null || so.Sessions == null)
      {
        return Array.Empty<Session>();
      }

      // excluded sessions are gateway, shoutdown/ringdown external
      return so.Sessions.Where(s => string.Equals(s.Fname, Gateway, StringComparison.InvariantCultureIgnoreCase) == false
                                    && s.CType != (int)CallType.RingDown);
    }

    /// <summary>
    /// finds the ringdown/shoutdown session representing the gateway
    /// </summary>
    /// <param name="socketObject"></param>
    /// <param name="userName"></param>
    /// <returns></returns>
    public static Session ShoutDownRingDownGatewaySession(this SocketObject socketObject, string userName)
    {
      // Starts from the filtered list, so the user's own session is found only if it is neither
      // GATEWAY-named nor ring-down.
      var sessions = socketObject.GetShoutDownRingDownValidSessions();

      Session selfSession = sessions.MatchUserSession(userName);
      if (selfSession != null)
      {
        // Searches the full list, not the filtered one, for a ring-down session with the user's
        // Gid, and prefers that session.
        Session ctypeMatchedSession = socketObject.Sessions.FirstOrDefault(
          s => s.CType == (int)CallType.RingDown && s.Gid == selfSession.Gid);
        if (ctypeMatchedSession != null)
        {
          return ctypeMatchedSession;
        }
        // Otherwise falls back to the first GATEWAY-named session that is not ring-down. The
        // method returns null when the user has no session, when neither search matches, or when
        // the object is null.
        Session firstFromGateway = socketObject.Sessions.FirstOrDefault(
          s => string.Equals(s.Fname, Gateway, StringComparison.InvariantCultureIgnoreCase)
               && s.CType != (int)CallType.RingDown);
        if (firstFromGateway != null)
        {
          return firstFromGateway;
        }
      }
      return null;
    }
  }
}
