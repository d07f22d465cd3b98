/*
 * A base class for services that read a SocketObject's session list and update a dial-pad item of
 * type T. Parse filters the item by type, then passes the current user's session to
 * TrySetDeviceFromSo (skipped for group calls) before calling ParseSoForItemType. The static
 * delegates answer queries relative to a user name: that user's own session (Self), the other
 * sessions (FarEnds, Peers), and the gateway and conference sessions. They work by comparing
 * session string fields with the constants below. The current user name is read from the injected
 * cache on each access.
 */
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;

using System;
using System.Collections.Generic;
using System.Linq;

namespace QuabeVia.Components.DialBoard.SoParsing {
    public abstract class SoParsingServiceBase<T> : ISoParsingService where T : class, IDialPadItem {
        private readonly IUserInfoCacheService _userInfoCache;

        /// <summary>
        /// The user name is read through the cache on every access, not captured at construction.
        /// </summary>
        protected string UserName => _userInfoCache.Value.UserName;

        /// <summary>
        /// Ch, Mic, Hold and Pri are compared with these constants case-sensitively. Gateway and
        /// GatewayConf are matched ignoring case in GatewaySession and ConfSession, but exactly in
        /// Peers.
        /// </summary>
        protected const string ChannelActive = "active";
        protected const string MicOn = "on";
        protected const string MicMute = "muted";
        protected const string HoldOn = "on";
        protected const string Gateway = "GATEWAY";
        protected const string GatewayConf = "LinuxConf";

        protected const string DeviceMic = "mic";
        protected const string DeviceLhs= "lhs";
        protected const string DeviceRhs = "rhs";
        protected const string PrivacyOn = "pon";
        protected const string PrivacyOff = "poff";

        /// <summary>
        /// Self returns the first session whose Unamef equals uName ignoring case, or null if none
        /// matches.
        /// </summary>
        protected static readonly Func<SocketObject, string, Session> Self            = (SocketObject so, string uName) => so.Sessions.FirstOrDefault(s => s.Unamef.Equals(uName, StringComparison.InvariantCultureIgnoreCase));
        protected static readonly Func<SocketObject, string, bool>    SelfActive      = (so, uName) => Self(so, uName)?.Ch?.Equals(ChannelActive) ?? false;
        /// <summary>
        /// Mic on counts only if the same session's channel is active, so a mic left on in an
        /// inactive channel gives false.
        /// </summary>
        protected static readonly Func<SocketObject, string, bool>    SelfMicOn       = (so, uName) => 
        { 
                var s = Self(so, uName);
            if (s != null) 
            { 
                return (s.Ch?.Equals(ChannelActive) ?? false) && (s.Mic?.Equals(MicOn) ?? false);
            };
            
            return false;
        };

        public static readonly Func<SocketObject, string, bool> SelfMute = (so, uName) =>
        {
            var s = Self(so, uName);
            if (s != null)
            {
                return (s.Ch?.Equals(ChannelActive) ?? false) && (s.Mic?.Equals(MicMute) ?? false);
            };

            return false;
        };

        protected static readonly Func<SocketObject, string, bool> SelfHold = (so, uName) =>
        {
            // Hold also requires an active channel. A null session or a null Hold or Ch field
            // gives false.
            var s = Self(so, uName);
            if (s != null)
            {
                return (s.Hold?.Equals(HoldOn) ?? false) && (s.Ch?.Equals(ChannelActive) ?? false);
            }
            return false;
        };

        // the sessions except for what's passed in
        protected static readonly Func<SocketObject, string, IEnumerable<Session>> FarEnds = (so, uName) => {
            // This excludes a session with exactly my Unamef (a case-sensitive match, unlike
            // Self), and also one sharing both my Fname and my Gid. For example, with me as
            // {Unamef a, Fname f, Gid 1}, the session {b, f, 1} is excluded but {b, f, 2} is kept.
            var me = Self(so, uName);
            return so.Sessions.Where(s =>  { return  !string.Equals(me?.Unamef, s.Unamef) && (!string.Equals(me?.Fname, s.Fname) || !string.Equals(me?.Gid, s.Gid)); });
        };

        /// <summary>
        /// These queries enumerate lazily, so every call re-runs Self and the filter over all
        /// sessions.
        /// </summary>
        public static readonly Func<SocketObject, string, int> FarEndCount = (so, uName) => FarEnds(so, uName).Count();

        public static readonly Func<SocketObject, string, bool> HasFarEnd = (so, uName) => FarEnds(so, uName).Any();

        /// <summary>
        /// Like the Peers checks, a far end with a null Ch or Mic counts as not matching.
        /// </summary>
        public static readonly Func<SocketObject, string, bool> FarEndActive = (so, uName) => FarEnds(so, uName).Any(s => string.Equals(s.Ch, ChannelActive));

        public static readonly Func<SocketObject, string, bool> FarEndMicOn = (so, uName) => FarEnds(so, uName).Any(s => string.Equals(s.Mic, MicOn));

        /// <summary>
        /// Faster traversal than unionwith etc. Worse case is O(n). 
        /// </summary>
        public static readonly Func<SocketObject, Session> ConfSession = (SocketObject so) => {
            // The first session whose Fname equals GatewayConf ignoring case is returned, or null
            // if none matches.
            return so.Sessions.FirstOrDefault(x => x.Fname.Equals(GatewayConf, StringComparison.InvariantCultureIgnoreCase));  
        };

        protected static readonly Func<SocketObject, string, IEnumerable<Session>> Peers = (so, uName) => {
            var me = Self(so, uName);
            // Peers drops my own session plus the gateway and conference sessions, matched by
            // exact Fname. Unlike FarEnds, it does not look at Gid.
            return so.Sessions.Where(s => { return !string.Equals(me?.Unamef, s.Unamef) && !string.Equals(Gateway, s.Fname) && !string.Equals(GatewayConf, s.Fname); });
        };

        protected static readonly Func<SocketObject, string, IEnumerable<Session>> MicOnPeers = (so, uName) =>
        {
           // This selects on Mic alone; a peer whose mic is on counts even if its channel is not
           // active.
           return Peers(so, uName).Where(p => string.Equals(p.Mic, MicOn));
        };

        public static readonly Func<SocketObject, string, int> PeerCount = (so, uName) => Peers(so, uName).Count();

        public static readonly Func<SocketObject, string, bool> HasPeer = (so, uName) => Peers(so, uName).Any();

        protected static readonly Func<SocketObject, string, bool> PeerActive = (so, uName) => Peers(so, uName).Any(p => string.Equals(p.Ch, ChannelActive));

        protected static readonly Func<SocketObject, string, bool> PeerMicOn = (so, uName) => Peers(so, uName).Any(p => string.Equals(p.Mic, MicOn));

        /// <summary>
        /// The ?. on Sessions makes a null session list yield null here, so HasGateWay returns
        /// false and the two gateway checks below do too.
        /// </summary>
        protected static readonly Func<SocketObject, Session> GatewaySession  = (so) => so.Sessions?.FirstOrDefault(x => x.Fname.Equals(Gateway, StringComparison.InvariantCultureIgnoreCase));
        protected static readonly Func<SocketObject, bool> HasGateWay         = (so) => GatewaySession(so) != null;
        protected static readonly Func<SocketObject, bool> GateWayActive      = (so) => string.Equals(GatewaySession(so)?.Ch, ChannelActive);
        protected static readonly Func<SocketObject, bool> GateWayMicOn       = (so) => string.Equals(GatewaySession(so)?.Mic, MicOn);

        /// <summary>
        /// Get the userconferenced status from the conference session
        /// </summary>
        protected static readonly Func<SocketObject, bool> HasConfSessionChannel = (so) => ConfSession(so)?.Ch == ChannelActive;

        // Private
        protected static readonly Func<SocketObject, string, bool> SelfPrivate = (so, uName) => Self(so, uName)?.Pri?.Equals(PrivacyOn) ?? false;
        protected static readonly Func<SocketObject, string, bool> PeerPrivate = (so, uName) => Peers(so, uName).Any(p => string.Equals(p.Pri, PrivacyOn));
        /// <summary>
        /// Privacy on and an active channel must hold for the same peer; PeerPrivate combined with
        /// PeerActive could be satisfied by two different peers.
        /// </summary>
        protected static readonly Func<SocketObject, string, bool> PeerPrivateActive = (so, uName) => Peers(so, uName).Any(p => string.Equals(p.Pri, PrivacyOn) && string.Equals(p.Ch, ChannelActive));

        public abstract void ParseSoForItemType(SocketObject so, T item);

        protected abstract void TrySetDeviceFromSo(MineTra.Contracts.Gateway.Models.Session me, T item);

        protected SoParsingServiceBase(IUserInfoCacheService userInfoCache) {
            _userInfoCache = userInfoCache;
        }

        public void Parse(SocketObject so, IDialPadItem item) {
            // A null item, or one that is not a T, is ignored without touching the socket object.
            if (object.ReferenceEquals(item, null)) {
                return;
            }
            // The class constraint on T is what allows this "as" cast, which yields null when the
            // item is some other dial-pad type.
            var typedItem = item as T;

            if (object.ReferenceEquals(typedItem, null)) {
                return;
            }

            // For group calls only the device step is skipped; ParseSoForItemType still runs.
            if (typedItem.CallType != CallType.Group) {
                TrySetDeviceFromSo(so.Query(Self, UserName), typedItem);
            }

            ParseSoForItemType(so, typedItem);
        }
    }
}
