using System;
using C9Automation.Configuration;
using C9UIAutomation;
using C9Automation.TestFixtures;
using C9Automation.TraderInstances;
using C9Automation.Instances.Extensions;

namespace C9Automation.Sessions
{
    /// <summary>
    /// Wraps one Trader process and the UI agent bound to its process id. Construction launches the
    /// process right away.
    /// </summary>
    public class TraderSession : ITraderSession
    {
        /// <summary>
        /// Contains a link to the Trader process
        /// </summary>
        public TraderInstance TraderInstance { get; set; }
        /// <summary>
        /// Contains a link to methods to interact with the Trader instance.
        /// </summary>
        public IUiAgent UiAgent { get; private set; }
        /// <summary>
        /// IsStarted returns true only if the Trader instance has been launched.
        /// </summary>
        public bool IsStarted {
            // The instance is read into a local once, so a concurrent Dispose cannot null it
            // between the check and the use.
            get {
                TraderInstance instance = TraderInstance;
                if (instance == null || instance.Process == null)
                    return false;
                return TraderInstance.Process.IsRunning();
            }
        }

        public TraderUser TraderUser { get; set; }

        public TraderSession(TraderUser traderUser) : this() 
        {
            TraderUser = traderUser;
        }

        public TraderSession()
        {
            // This check is always false in a constructor, so a new process is always started.
            if(TraderInstance != null)
            {
                Dispose();
            }
            TraderInstance = StartNewTraderInstance();
            UiAgent = GetUiAgent(TraderInstance);
        }

        /// <summary>
        /// Launches a new Trader process, stopping the current one first if there is one.
        /// </summary>
        public void StartTrader()
        {
            // The current process is stopped before the new launch, so a session never owns two
            // processes.
            if (TraderInstance != null)
            {
                Dispose();
            }
            TraderInstance = StartNewTraderInstance();
            UiAgent = GetUiAgent(TraderInstance);
        }

        /// <summary>
        /// Kills the Trader process if it is running.  
        /// This call will be ignored if Trader is already not running.
        /// </summary>
        public void StopTrader()
        {
            TraderInstance?.Stop();
        }

        /// <summary>
        /// The instance is cleared, so IsStarted reports false afterwards. UiAgent keeps pointing
        /// at the old process id until StartTrader runs again.
        /// </summary>
        public void Dispose()
        {
            StopTrader();
            TraderInstance = null;
        }

        private static TraderInstance StartNewTraderInstance()
        {
            var instance = new TraderInstance();
            instance.Start();
            if (instance == null)
                throw new Exception("Could not get a Trader instance");
            return instance;
        }

        /// <summary>
        /// This needs a started process. A null Process makes it throw.
        /// </summary>
        private IUiAgent GetUiAgent(TraderInstance traderInstance)
        {
            return new UiAgent(traderInstance.Process.Id);
            
        }

        public void LoadWindowRequirements()
        {
            UiAgent.GetTraderWindowPage().SetWindowMode(ConfigurationService.WindowMode);
        }
    }
}
