/*
 * Declares rate-limit handling keyed by a request's parameter dictionary: throw when limits are
 * reached, update limits from an HttpResponseMessage, or reset them.
 */
using System.Collections.Generic;
using System.Net.Http;

namespace DrameNix.Common.Components.RestCall
{
	public interface IRateLimitService
	{
		bool ContainsKey(IDictionary<string, string> parameters);

		void ThrowIfRateLimitsReached(IDictionary<string, string> parameters);

		void UpdateRateLimits(IDictionary<string, string> parameters, HttpResponseMessage responseMessage);

		void ResetRateLimits(IDictionary<string, string> parameters);
	}
}
