/*
 * Holds one crypto key string, with the same shape as StunTurn.
 */
namespace DrameNix.Common.Components.Gateway
{
    public class StunTurnDynamic
    {
        public string CryptoKey { get; set; }
    }
}
