/*
 * Collects the ids of the connections to release for one call type, by expanding each release
 * entry through its Match for that type and flattening the results.
 */
using System.Linq;
using MineTra.Contracts;
using DrameNix.Common.DialPadState.CallConnections;

namespace DrameNix.Common.DialPadState
{
    public static class ConnectionRegistrationResultExtension
    {
        public static string[] ToReleaseId(this IConnectionResult result, CallType callType)
        {
            return result.ToRelease
                .SelectMany(x => x.Match(callType))
                .Select(x => x.Id)
                .ToArray();
        }

    }
}
