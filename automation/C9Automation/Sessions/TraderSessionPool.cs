/*
 * Creates Trader sessions, keeps them in a list, and hands them out either fresh or reused per
 * user. Sessions enter the list only through GetNewTraderSession and leave it only through the
 * dispose methods. The lookups and the dispose check all work against that list.
 */
using C9Automation.TestFixtures;
using System;
using System.Collections.Generic;
using System.Linq;

namespace C9Automation.Sessions
{
    public class TraderSessionPool : ITraderSessionPool
    {
        /// <summary>
        /// Location of all started Trader sessions that are still active
        /// </summary>
        public List<ITraderSession> TraderSessions { get; } = new List<ITraderSession>();

        /// <summary>
        /// Get an open Trader instance session for the user if one exists
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public ITraderSession FindTraderSession(TraderUser user)
        {
            // Only concrete TraderSession objects with an equal TraderUser and a running process
            // count, and the earliest created one wins.
            return TraderSessions.FirstOrDefault(session =>
            {
                return session is TraderSession traderSession && user.Equals(traderSession.TraderUser) && traderSession.IsStarted;
            });
        }

        /// <summary>
        /// Unlike FindTraderSession, this also returns sessions whose Trader has stopped.
        /// </summary>
        public List<ITraderSession> FindTraderSessions(TraderUser user)
        {
            return TraderSessions.FindAll(session =>
            {
                return session is TraderSession traderSession && user.Equals(traderSession.TraderUser);
            });
        }

        public ITraderSession GetNewTraderSession(TraderUser user)
        {
            ITraderSession session = new TraderSession(user);
            TraderSessions.Add(session);
            return session;
        }

        public ITraderSession GetNewTraderSession()
        {
            ITraderSession session = new TraderSession();
            TraderSessions.Add(session);
            return session;
        }

        public ITraderSession GetTraderSession(TraderUser user)
        {
            return FindTraderSession(user) ?? GetNewTraderSession(user);
        }

        /// <summary>
        /// There is no user to match, so this always starts a new session.
        /// </summary>
        public ITraderSession GetTraderSession()
        {
            return GetNewTraderSession();
        }

        /// <summary>
        /// Throws for a session this pool does not hold; otherwise disposes it before dropping it
        /// from the list.
        /// </summary>
        public void DisposeTraderSession(ITraderSession session)
        {
            if (!TraderSessions.Contains(session))
                throw new Exception("Session not found");
            session.Dispose();
            TraderSessions.Remove(session);
        }

        public void DisposeAllTraderSessions()
        {
            TraderSessions.ForEach(session => session.Dispose());
            TraderSessions.Clear();
        }

        public void Dispose()
        {
            DisposeAllTraderSessions();
        }

    }
}
