/*
 * Names the character classes text validation can allow, from alphanumeric up to whitespace and
 * special characters.
 */
using System.Windows;
using System.Windows.Controls;

namespace DrameNix.Common.Wpf.Behavior
{
    public enum ValidationType
    {
        AlphaNumeric,
        AlphaNumericWhiteSpace,
        AllowedSpecialChars,
        AlphaNumericWhiteSpaceSpecialChars
    }
}
