/*
 * Identifies one of ten trader credential slots, Trader0 to Trader9, or None.
 */
namespace C9Automation.Sessions.CredIdentifiers
{
  public enum CredIdentifier
  {
    None,
    Trader0,
    Trader1,
    Trader2,
    Trader3,
    Trader4,
    Trader5,
    Trader6,
    Trader7,
    Trader8,
    Trader9
  }
}
