/*
 * Holds one crypto key string, with the same shape as StunTurnDynamic.
 */
namespace DrameNix.Common.Components.Gateway
{
    public class StunTurn
    {
        public string CryptoKey { get; set; }
    }
}
