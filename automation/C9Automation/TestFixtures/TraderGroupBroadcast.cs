/*
 * Links a user to a group number and a button label for a group broadcast fixture.
 */
namespace C9Automation.TestFixtures
{
    public class TraderGroupBroadcast : ITestFixture
    {
        public TraderGroupBroadcast(TraderUser user)
        {
            User = user;
        }

        public FixtureType FixtureType { get; set; }
        public TraderUser User { get; set; }
        public int GroupNumber { get; set; }
        public string ButtonLabel { get; set; }
    }
}
