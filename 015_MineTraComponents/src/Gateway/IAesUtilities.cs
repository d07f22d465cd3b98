/*
 * Contract for setting up from a user's info and then decrypting input strings.
 */
using DrameNix.Common.Components.Gateway;

namespace MineTra.Components.Gateway
{
    public interface IAesUtilities
    {
        void Init(UserInfo userInfo);
        string Decrypt(string input);
    }
}
