/*
 * Two separate shapes, each holding only a crypto key string.
 */
namespace DrameNix.Common.Components.Gateway
{
  public class StunTurn
  {
    public string CryptoKey { get; set; }
  }

  public class StunTurnDynamic
  {
    public string CryptoKey { get; set; }
  }
}
