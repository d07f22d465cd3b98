/*
 * Cookie visitor that marks every visited cookie for deletion unless its value is a plain email
 * address.
 */
using CefSharp;
using System.Net.Mail;

namespace QuabeVia.Components.Authentication.SAMLSso.Helper
{
    public class CookieManager : ICookieVisitor
    {
        public void Dispose()
        {
        }

        public bool Visit(Cookie cookie, int count, int total, ref bool deleteCookie)
        {
            deleteCookie = !IsValidEmail(cookie.Value);

            // Returning true keeps the visit going over all remaining cookies.
            return true;
        }

        private bool IsValidEmail(string email)
        {
            try
            {
                var address = new MailAddress(email);
                // MailAddress also accepts forms with a display name, so the parsed Address must
                // equal the whole value. Values that fail to parse throw and count as invalid.
                return (address.Address == email);
            }
            catch
            {
                return false;
            }
        }
    }
}
