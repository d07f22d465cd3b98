/*
 * Shout-down connection fixture: both constructors only pass their connection source to the
 * TraderGroupConnection base.
 */
using C9Automation.BackEndApis.Domain.Connection;
using C9Automation.BackEndApis.ManagementApi.Domain.Connection;

namespace C9Automation.TestFixtures
{
    public class TraderShoutDown : TraderGroupConnection
    {
        public TraderShoutDown(ConnectionView connectionView) : base(connectionView)
        {
        }

        public TraderShoutDown(AnyConnection connection) : base(connection)
        {
        }
    }
}
