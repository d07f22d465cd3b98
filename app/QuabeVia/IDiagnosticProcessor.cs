using System;

namespace QuabeVia
{
	/// <summary>
	/// Performs diagnostic actions by delegating them to the appropriate handler depending on the input.
	/// </summary>
	public interface IDiagnosticProcessor
	{
		/// <summary>
		/// Triggered when audio device changed. Pass true when audio device is added, and false when audio device is removed.
		/// </summary>
		event Action<bool> AudioDeviceRefreshed;
	}
}
