/*
 * Static registry that maps test users to running Trader sessions. Each UserSession pairs a name
 * with an ITraderSession taken from one shared TraderSessionPool. The StartNew overloads always
 * get a fresh Trader session, while the StartNewOrReuse overloads return a started session already
 * held for that user. Fixture references (TraderUsers) are resolved to TraderUser objects through
 * TestFixtureService before reaching InitiateUserSession. Disposal goes through the pool first and
 * then through the UserSessions list.
 */
using C9Automation.Configuration;
using C9Automation.Sessions.CredIdentifiers;
using C9Automation.TestFixtures;
using C9UIAutomation.PageObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using static DrameNix.Common.Automation.Utils;

namespace C9Automation.Sessions
{
    public static class SessionService
    {
        /// <summary>
        /// Location of all started user sessions that are still active
        /// </summary>
        public static List<UserSession> UserSessions { get; } = new List<UserSession>();

        private static readonly ITraderSessionPool TraderSessionPool = new TraderSessionPool();
        private static UserSetService _userSetService;
        /// <summary>
        /// With the UserFixtures type this returns null and drops any cached service. Otherwise it
        /// builds the service once, and that build blocks until a free user set is found.
        /// </summary>
        public static UserSetService UserSetService
        {
            get
            {
                if (ConfigurationService.UserSetType == UserSetType.UserFixtures)
                {
                    _userSetService = null;
                } 
                else if (_userSetService == null)
                {
                    _userSetService = new UserSetService();
                }
                return _userSetService;
            }
        }

        /// <summary>
        /// Assigns a user to a new and unused Trader Instance. This can be used for
        /// session replacement scenarios. The first time this is called
        /// you MUST provide the username as opposed to Relating them to one of the TraderUsers
        /// defined in the fixtures.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="traderUser"></param>
        /// <returns></returns>
        public static UserSession StartNewUserSession(string username, TraderUser traderUser)
        {
            // forceRestart disposes any existing session for this user even if its Trader is still
            // running.
            return InitiateUserSession(TraderSessionPool.GetNewTraderSession, username, traderUser, true);
        }

        public static UserSession StartNewUserSession(string username)
        {
            // No TraderUser is attached, so this session is never matched by the user-based
            // lookups, and it always starts a fresh Trader.
            return InitiateUserSession(TraderSessionPool.GetNewTraderSession, username);
        }

        public static UserSession StartNewUserSession(string username, TraderUsers userRef)
        {
            return StartNewUserSession(username: username, traderUser: TestFixtureService.GetUser(userRef));
        }

        public static UserSession StartNewUserSession(TraderUsers userRef)
        {
            // The fixture enum name doubles as the session's username.
            return StartNewUserSession(userRef.ToString(), userRef);
        }

        /// <summary>
        /// Will first look for existing sessions for the user. If none or all existing sessions are
        /// stopped then a new session will be started for the user
        /// </summary>
        /// <param name="username"></param>
        /// <param name="traderUser"></param>
        /// <returns></returns>
        public static UserSession StartNewOrReuseUserSession(string username, TraderUser traderUser)
        {
            // Reuse happens at two levels: a started UserSession is returned as is, and failing
            // that the pool may still hand back a started Trader session for the user.
            return InitiateUserSession(TraderSessionPool.GetTraderSession, username, traderUser);
        }

        public static UserSession StartNewOrReuseUserSession(string username)
        {
            return InitiateUserSession(TraderSessionPool.GetTraderSession, username);
        }

        public static UserSession StartNewOrReuseUserSession(string username, TraderUsers userRef)
        {
            return StartNewOrReuseUserSession(username: username, traderUser: TestFixtureService.GetUser(userRef));
        }

        public static UserSession StartNewOrReuseUserSession(TraderUsers userRef)
        {
            return StartNewOrReuseUserSession(username: userRef.ToString(), userRef: userRef);
        }

        public static UserSession StartNewOrReuseUserSession(TraderUser traderUser)
        {
            return StartNewOrReuseUserSession(username: CreateUsername(traderUser), traderUser: traderUser);
        }

        public static bool TryGetUserSession(TraderUser user, out UserSession userSession)
        {
            // Matches on TraderUser equality and returns the first such session in start order.
            userSession = UserSessions.FirstOrDefault(session => user.Equals(session.TraderUser));
            return userSession != null;
        }

        public static bool TryGetUserSession(TraderUsers userRef, out UserSession userSession)
        {
            return TryGetUserSession(user: TestFixtureService.GetUser(userRef), out userSession);
        }

        public static UserSession GetUserSession(TraderUser user)
        {
            if (TryGetUserSession(user, out UserSession userSession))
                return userSession;
            throw new Exception("user session was not found");
        }

        public static UserSession GetUserSession(TraderUsers userRef)
        {
            return GetUserSession(TestFixtureService.GetUser(userRef));
        }

        /// <summary>
        /// Finds the session whose Trader process id equals the page's process id; sessions without
        /// a process are skipped, and no match throws.
        /// </summary>
        public static UserSession GetUserSession(IPageBase page)
        {
            int id = page.GetProcessId();
            foreach (UserSession session in UserSessions)
            {
                if (session.TraderSession.TraderInstance.Process != null)
                {
                    if (session.TraderSession.TraderInstance.Process.Id == id)
                        return session;
                }

            }
            throw new Exception("user session was not found");
        }
        /// <summary>
        /// The pool step runs first and throws when the pool no longer holds the session, leaving
        /// the UserSessions entry in place.
        /// </summary>
        public static void DisposeUserSession(UserSession userSession)
        {
            TraderSessionPool.DisposeTraderSession(userSession.TraderSession);
            UserSessions.Remove(userSession);
        }

        public static void DisposeUserSession(TraderUsers userRef)
        {
            // Does nothing when the fixture user has no session.
            if (TryGetUserSession(TestFixtureService.GetUser(userRef), out UserSession userSession))
                DisposeUserSession(userSession);
        }

        /// <summary>
        /// Disposes each session directly and clears the list, then lets the pool dispose and drop
        /// everything it holds, including Trader sessions never wrapped in a UserSession.
        /// </summary>
        public static void DisposeAllUserSessions()
        {
            foreach (UserSession userSession in UserSessions)
                userSession.TraderSession.Dispose();
            UserSessions.Clear();

            TraderSessionPool.DisposeAllTraderSessions();
        }

        /// <summary>
        /// Dispose all resources that are in use by this class. This should be called in the [TearDown]
        /// </summary>
        public static void Dispose()
        {
            DisposeAllUserSessions();

            // Polls through IsTrueBeforeTimeOut until no pool session reports IsStarted, and
            // throws if that does not happen in time.
            if (!IsTrueBeforeTimeOut(() => TraderSessionPool.TraderSessions.All(s => !s.IsStarted), 20000, 100))
                throw new Exception("Not all trader sessions have been killed in time...");
        }

        public static void Dispose(UserSession userSession)
        {
            DisposeUserSession(userSession);
        }
        public static void Dispose(TraderUsers userRef)
        {
            DisposeUserSession(userRef);
        }

        private static UserSession InitiateUserSession(Func<TraderUser, ITraderSession> traderSessionProvider, string username, TraderUser user, bool forceRestart = false)
        {
            // An existing session is kept only when its Trader is still running and no restart is
            // forced; otherwise it is disposed before the provider is asked for a new one.
            if (UserSessions.Any(s => user.Equals(s.TraderUser)))
            {
                UserSession userSession = UserSessions.First(s => user.Equals(s.TraderUser));
                if (!forceRestart && userSession.TraderSession.IsStarted)
                    return userSession;
                DisposeUserSession(userSession);
            }

            return CreateSession(username, traderSessionProvider(user));
        }

        private static UserSession InitiateUserSession(Func<ITraderSession> traderSessionProvider, string username)
        {
            return CreateSession(username, traderSessionProvider());
        }

        /// <summary>
        /// Uses the fixture enum name when the user is a known fixture, otherwise the account's
        /// Username.
        /// </summary>
        private static string CreateUsername(TraderUser user)
        {
            return TestFixtureService.TryGetUserRef(user, out TraderUsers userRef) ? userRef.ToString() : user.Username;
        }

        /// <summary>
        /// Every new session is recorded in UserSessions so that the lookups and disposal methods
        /// can find it.
        /// </summary>
        private static UserSession CreateSession(string username, ITraderSession traderSession)
        {
            UserSession userSession = new UserSession(username, traderSession);
            UserSessions.Add(userSession);
            return userSession;
        }
    }
}
