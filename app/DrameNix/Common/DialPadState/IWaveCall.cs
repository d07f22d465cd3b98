/*
 * A call that can be started and stopped, identified by a string key.
 */
namespace DrameNix.Common.DialPadState
{
	public interface IWaveCall
	{
		void Start();

		void Stop();

		string Key { get; }
	}
}
