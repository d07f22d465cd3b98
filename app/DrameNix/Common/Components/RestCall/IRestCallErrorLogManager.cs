/*
 * Decides whether an error needs logging for a parameter set and RestErrorType, and clears that
 * state.
 */
using System.Collections.Generic;

namespace DrameNix.Common.Components.RestCall
{
	public interface IRestCallErrorLogManager
	{
		bool IsLogRequired(IDictionary<string, string> parameters, RestErrorType restErrorType);

		void ClearErrorLog(IDictionary<string, string> parameters, RestErrorType restErrorType);
	}
}
