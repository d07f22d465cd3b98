/*
 * Every test fixture exposes a settable FixtureType.
 */
namespace C9Automation.TestFixtures
{
  public interface ITestFixture
  {
    FixtureType FixtureType { get; set; }
  }
}
