/*
 * Compares two remote tag strings, treating them as equal when they match outright or when their
 * segments after the first '~' match.
 */
namespace C9CallTypes.Pbx.Services.CallManager
{
    public static class RemoteTagExtensions
    {
        public static bool IsSameRemoteTag(this string currentRemoteTag, string remoteTag)
        {
            if (!string.IsNullOrWhiteSpace(currentRemoteTag) && !string.IsNullOrWhiteSpace(remoteTag) && currentRemoteTag.Equals(remoteTag))
            {
                return true;
            }

            // Blank input on either side never matches, even when both are blank.
            if (string.IsNullOrWhiteSpace(currentRemoteTag) || string.IsNullOrWhiteSpace(remoteTag))
            {
                return false;
            }

            var currentRemoteTagSplit = currentRemoteTag;
            if (currentRemoteTag.Contains("~"))
            {
                // Index 1 is the segment between the first and second '~', so "x~42~y" gives "42"
                // and matches the plain tag "42".
                currentRemoteTagSplit = currentRemoteTag.Split('~')[1];
            }

            var remoteTagSplit = remoteTag;
            if (remoteTag.Contains("~"))
            {
                remoteTagSplit = remoteTag.Split('~')[1];
            }

            return currentRemoteTagSplit.Equals(remoteTagSplit);
        }
    }
}
