/*
 * Immutable pair of a phone number type and its number, both set once in the constructor and
 * exposed read-only.
 */
using DrameNix.Common.Components.Core;

namespace C9UIAutomation.PageObjects
{
    public class Phone
    {
        public Phone(PhoneNumberType type, string number)
        {
            Type = type;
            Number = number;
        }
        public PhoneNumberType Type { get; }
        public string Number { get; }
    }
}
