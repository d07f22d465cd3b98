/*
 * Links a username to a Trader session. TraderUser and UiAgent are read through the current
 * TraderSession on each access, so assigning a new session changes both.
 */
using C9Automation.TestFixtures;
using C9UIAutomation;

namespace C9Automation.Sessions
{
    public class UserSession
    {
        public ITraderSession TraderSession { get; set; }
        public string Username { get; set; }

        public TraderUser TraderUser => this.TraderSession.TraderUser;
        public IUiAgent UiAgent => this.TraderSession.UiAgent;

        public UserSession(string username, ITraderSession traderSession)
        {
            this.TraderSession = traderSession;
            this.Username = username;
        }
    }
}
