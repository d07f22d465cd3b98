/*
 * Creates audio players, either unconfigured or for a file name and device index.
 */
namespace DrameNix.Common.Components.Ringer
{
	public interface IAudioPlayerFactory
	{
		IAudioPlayer Create();

		IAudioPlayer Create(string filename, int devIndex);
	}
}
