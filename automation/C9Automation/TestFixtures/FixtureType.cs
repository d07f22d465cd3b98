/*
 * Whether a test fixture is static or dynamic.
 */
namespace C9Automation.TestFixtures
{
  public enum FixtureType
  {
    Static,

    Dynamic
  }
}
