/*
 * Twelve number pad keys with implicit values starting at One = 0, so Zero is 10, coming after
 * Star.
 */
namespace C9UIAutomation.PageObjects
{
    public enum VirtualCloudHubNumberPadItem
    {
        One,
        Two,
        Three,
        Four,
        Five,
        Six,
        Seven,
        Eight,
        Nine,
        Star,
        Zero,
        Hash
    }
}
