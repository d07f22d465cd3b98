/*
 * String checks built on three precompiled regular expressions, used to vet text before it goes
 * into a request. CheckLegalRestCharacters turns TryToMatchLegalRestChars into a status: null when
 * none of the listed characters occur, otherwise a Status -1 response with a fixed message. A null
 * string makes Regex.Matches throw ArgumentNullException.
 */
using System.Text.RegularExpressions;
using DrameNix.Common.Models;

namespace DrameNix.Common.Components.RestCall
{
    public static class CommunityExtensions
    {
        private static readonly Regex LegalRestCharsRegEx = new Regex(@"[%&*:<>+#/?\\]", RegexOptions.Compiled);
        private static readonly Regex IsAlphaNumericWhiteSpaceRegEx = new Regex(@"^[0-9A-Za-z ]+$", RegexOptions.Compiled);
        /// <summary>
        /// The length is limited to 0 to 60 between anchors, so an empty string matches and a
        /// 61-character string fails.
        /// </summary>
        private static readonly Regex AlphaNumericWhiteSpaceSpecialChars = new Regex(@"^[A-Za-z0-9\+\.\/ \-\(\)\[\]]{0,60}$", RegexOptions.Compiled);

        public static StatusResponse CheckLegalRestCharacters(this string strToCheck)
        {
            return TryToMatchLegalRestChars(strToCheck) ? null : new StatusResponse { Status = -1, StatusMsg = "Illegal characters in buttonLabel. The following chars are not allowed: %&*:<>+#/?\\" };
        }

        public static bool TryToMatchLegalRestChars(this string strToCheck)
        {
            return LegalRestCharsRegEx.Matches(strToCheck).Count <= 0;
        }

        public static bool IsAlphaNumericWhiteSpaceSpecialChars(this string str)
        {
            return AlphaNumericWhiteSpaceSpecialChars.Matches(str).Count > 0;
        }
        
        public static bool IsAlphaNumericWhiteSpace(this string str)
        {
            // The pattern needs at least one character, so an empty string returns false.
            return IsAlphaNumericWhiteSpaceRegEx.Matches(str).Count > 0;
        }
    }
}
