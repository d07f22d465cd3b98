/*
 * Disposable pool of trader sessions. Callers find existing sessions for a user, ask for new ones
 * or get one, and release sessions one at a time or all at once.
 */
namespace C9Automation.Sessions
{
  using System;
  using System.Collections.Generic;

  using TestFixtures;

  public interface ITraderSessionPool : IDisposable
  {
    List<ITraderSession> TraderSessions { get; }

    ITraderSession FindTraderSession(TraderUser user);

    ITraderSession GetNewTraderSession(TraderUser user);

    ITraderSession GetNewTraderSession();

    ITraderSession GetTraderSession(TraderUser user);

    ITraderSession GetTraderSession();

    /// <summary>
    /// Returns a list, so one user may have several sessions in the pool.
    /// </summary>
    List<ITraderSession> FindTraderSessions(TraderUser user);

    void DisposeTraderSession(ITraderSession session);

    void DisposeAllTraderSessions();
  }
}
