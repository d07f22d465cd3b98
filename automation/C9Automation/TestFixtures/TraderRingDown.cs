/*
 * Ring-down connection fixture: each constructor hands its connection source directly to the
 * TraderGroupConnection base, which does all the work.
 */
using C9Automation.BackEndApis.Domain.Connection;
using C9Automation.BackEndApis.ManagementApi.Domain.Connection;

namespace C9Automation.TestFixtures
{
    public class TraderRingDown : TraderGroupConnection
    {
        public TraderRingDown(ConnectionView connectionView) : base(connectionView)
        {
        }

        public TraderRingDown(AnyConnection connection) : base(connection)
        {
        }

        public TraderRingDown(ConnectionSearchViewWithType connection) : base(connection)
        {
        }
    }
}
