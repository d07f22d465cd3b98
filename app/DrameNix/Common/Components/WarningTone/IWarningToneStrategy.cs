using System.Collections.Generic;

namespace DrameNix.Common.Components.WarningTone
{
	/// <summary>
	/// This strategy calculates if a warning tone must be played or not,
	/// based on all available warning tone statuses.
	/// </summary>
	public interface IWarningToneStrategy
	{
		/// <summary>
		/// Combines the status of every session, keyed by id, into one result.
		/// </summary>
		WarningToneResults CalculateWarningToneResults(Dictionary<string, WarningToneStatus> statuses);
	}
}
