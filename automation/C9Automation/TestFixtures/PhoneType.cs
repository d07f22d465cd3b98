/*
 * Phone number categories: office, mobile and home.
 */
namespace C9Automation.TestFixtures
{
  public enum PhoneType
  {
    Office,
    Mobile,
    Home
  }
}
