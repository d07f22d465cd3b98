/*
 * String extensions that split a dialed string into the number to dial and the tones sent after
 * connecting, and validate it. GetPhoneNumber removes separators, keeps one leading '+', and
 * rejects any other character outside digits, '*', '#' and the pause characters. PreConnectNumber
 * cuts the string at a pause character before cleaning it, and PostConnectNumber returns the pause
 * and everything after it. GetContactPhoneNumber joins those two parts, and IsValidContactNumber
 * tests that join for null. GetCdtToneGroups splits a tone string into runs, and IsSameNumber
 * compares numbers through the PhoneNumbers library.
 */
using PhoneNumbers;

using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace DrameNix.Common.Models
{
    public static class PhoneStringExtensions
    {
        public const string PauseChars = ",pPwW";
        public const string HashChars = "*#";

        /// <summary>
        /// Body of a regex character class: dot, parentheses, hyphen, space and square brackets,
        /// each escaped. RemoveSeparators wraps it in [ ].
        /// </summary>
        public const string Separators = @"\.\(\)\- \]\[";

        // The set of valid digits is 0 through 9 as well as the special characters
        // defined in PauseChars & HashChars.
        public const string ValidDialable = @"0-9" + HashChars + PauseChars;

        /// <summary>
        /// One shared PhoneNumberUtil instance is used for every comparison.
        /// </summary>
        private static readonly PhoneNumberUtil PhoneNumberUtil = PhoneNumberUtil.GetInstance();

        public static bool IsSameNumber(this string phoneNumber, string phoneNumberToCompare)
        {
            // Fast path: two non-blank strings that are equal character for character match
            // without parsing. Anything else goes to IsNumberMatch.
            if (!string.IsNullOrWhiteSpace(phoneNumber) && !string.IsNullOrWhiteSpace(phoneNumberToCompare))
            {
                if (phoneNumber.Equals(phoneNumberToCompare))
                {
                    return true;
                }
            }
            switch (PhoneNumberUtil.IsNumberMatch(phoneNumber, phoneNumberToCompare))
            {
                // Exact, national-significant-number and short NSN matches count as the same
                // number; every other match type gives false.
                case PhoneNumbers.PhoneNumberUtil.MatchType.EXACT_MATCH:
                case PhoneNumbers.PhoneNumberUtil.MatchType.NSN_MATCH:
                case PhoneNumbers.PhoneNumberUtil.MatchType.SHORT_NSN_MATCH:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns null for null or blank input. Example: "+1 (212) 555-0100" loses its separators
        /// to become "+12125550100"; the '+' is stripped, the digits pass the check, and
        /// "+12125550100" is returned. "1+2" returns null because a '+' after the first position is
        /// invalid.
        /// </summary>
        public static string GetPhoneNumber(this string phoneNumber)
        {
            // Clean it up
            var cleanedPhoneNumber = phoneNumber.RemoveSeparators();

            // Null it is
            if (string.IsNullOrWhiteSpace(cleanedPhoneNumber))
            {
                return null;
            }

            // Get and strip the prefix
            var hasPrefix = cleanedPhoneNumber.StartsWith("+");
            string phoneNumberWithoutPrefix;
            if (hasPrefix)
            {
                // Invalid
                if (cleanedPhoneNumber.Length < 2)
                {
                    return null;
                }
                phoneNumberWithoutPrefix = cleanedPhoneNumber.Substring(1);
            }
            else
            {
                phoneNumberWithoutPrefix = cleanedPhoneNumber;
            }

            // Check for invalid chars
            var isInvalidChar = new Regex($"[^{ValidDialable}]");
            if (isInvalidChar.IsMatch(phoneNumberWithoutPrefix))
            {
                return null;
            }

            // Reconstruct it
            var resultingPhoneNumber = (hasPrefix && phoneNumberWithoutPrefix.Length > 0 ? "+" : "") + phoneNumberWithoutPrefix;
            return string.IsNullOrWhiteSpace(resultingPhoneNumber) ? null : resultingPhoneNumber;
        }

        public static string PreConnectNumber(this string phoneNumber)
        {
            // Null
            if (string.IsNullOrWhiteSpace(phoneNumber))
            {
                return null;
            }

            // Removes tones (it is assumed that the basic number is well formed)
            var pauseCharsAsArray = PauseChars.ToCharArray();
            var indexOfPauseChar = phoneNumber.IndexOfAny(pauseCharsAsArray);
            // The cut happens on the raw string, before separators are removed. A pause at index 0
            // is not cut; the whole string is passed on, and GetPhoneNumber accepts the pause
            // characters. Example: "5550100,,42#" becomes "5550100".
            if (indexOfPauseChar > 0)
            {
                phoneNumber = phoneNumber.Substring(0, indexOfPauseChar);
            }

            // Now, fix it
            return GetPhoneNumber(phoneNumber);
        }

        // Returns the pause characters and beyond...
        public static string PostConnectNumber(this string phoneNumber)
        {
            if (string.IsNullOrWhiteSpace(phoneNumber))
            {
                return null;
            }

            // Unlike PreConnectNumber, a pause at index 0 counts. Example: "5550100,,42#" gives
            // ",,42#". The tail is returned as is, without separator removal or character checks;
            // null means there is no pause character.
            var indexOfPauseChar = phoneNumber.IndexOfAny(PauseChars.ToCharArray());
            if (indexOfPauseChar >= 0)
            {
                return phoneNumber.Substring(indexOfPauseChar);
            }
            return null;
        }

        /// <summary>
        /// Example: "555-0100 w12#" has its first pause, 'w', at index 9. The pre-connect part
        /// "555-0100 " cleans to "5550100", the post-connect part is "w12#", and the result is
        /// "5550100w12#". If the pre-connect part is invalid, null is returned whatever the tail
        /// is.
        /// </summary>
        public static string GetContactPhoneNumber(this string phoneNumber)
        {
            // Do the pre-connect
            var preConnectNumber = phoneNumber.PreConnectNumber();
            if (string.IsNullOrWhiteSpace(preConnectNumber))
            {
                return null;
            }

            // Now, add back the post-connect...
            var postConnectNumber = phoneNumber.PostConnectNumber();
            if (string.IsNullOrWhiteSpace(postConnectNumber))
            {
                return preConnectNumber;
            }
            else
            {
                return preConnectNumber + postConnectNumber;
            }
        }

        public static bool IsValidContactNumber(this string phoneNumber)
        {
            // Only the pre-connect part decides validity, because the tail is appended without
            // checks.
            return phoneNumber.GetContactPhoneNumber() != null;
        }

        /// <summary>
        /// Each pause character ends the current run and adds an empty string as its own entry.
        /// Each '*' or '#' ends the run and becomes its own one-character entry. Other characters
        /// build up the run. Example: "12,3#4" gives "12", "", "3", "#", "4", and "1,,2" gives "1",
        /// "", "", "2". An empty input gives an empty list; a null input throws when enumerated.
        /// </summary>
        public static List<string> GetCdtToneGroups(this string digits)
        {
            var toneGroups = new List<string>();
            var currentToneGroup = new StringBuilder();
            foreach (var c in digits)
            {
                if (PauseChars.IndexOf(c) != -1)
                {
                    if (currentToneGroup.Length > 0)
                    {
                        toneGroups.Add(currentToneGroup.ToString());
                    }
                    // The new builder only resets the run, which may already be empty. The next
                    // line adds the empty-string entry that stands for the pause.
                    currentToneGroup = new StringBuilder(string.Empty);
                    toneGroups.Add(currentToneGroup.ToString());
                }
                else if (HashChars.IndexOf(c) != -1)
                {
                    if (currentToneGroup.Length > 0)
                    {
                        toneGroups.Add(currentToneGroup.ToString());
                        currentToneGroup = new StringBuilder(string.Empty);
                    }
                    toneGroups.Add(c.ToString());
                }
                else
                {
                    currentToneGroup.Append(c);
                }
            }
            if (currentToneGroup.Length > 0)
            {
                toneGroups.Add(currentToneGroup.ToString());
            }
            return toneGroups;
        }

        public static string RemoveSeparators(this string phoneNumber)
        {
            if (phoneNumber == null)
            {
                return null;
            }

            // The regex is built on each call from the Separators class.
            var regex = new Regex("[" + Separators + "]");

            var result = regex.Replace(phoneNumber, string.Empty);
            // Returns null when nothing but separators or whitespace remains: "(-)" gives null.
            // Tabs are not separators, so they stay in the result.
            return string.IsNullOrWhiteSpace(result) ? null : result;
        }
    }
}
