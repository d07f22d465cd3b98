/*
 * One disposable trader application session. It exposes its UI agent, instance and user, with
 * StartTrader and StopTrader to run it and IsStarted to check its state.
 */
namespace C9Automation.Sessions
{
  using System;

  using C9UIAutomation;

  using TestFixtures;
  using TraderInstances;

  public interface ITraderSession : IDisposable
  {
    IUiAgent UiAgent { get; }

    TraderInstance TraderInstance { get;  }

    TraderUser TraderUser { get; }

    bool IsStarted { get; }

    void StartTrader();

    void StopTrader();

    void LoadWindowRequirements();
  }
}
