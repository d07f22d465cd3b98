/*
 * Declares a string decryptor that is set up from a user's info through Init and then turns
 * encrypted input into plain text.
 */
using DrameNix.Common.Components.Gateway;

namespace MineTra.Components.Gateway
{
    public interface IAesUtilities
    {
        void Init(IUserInfo userInfo);

        string Decrypt(string input);
    }
}
