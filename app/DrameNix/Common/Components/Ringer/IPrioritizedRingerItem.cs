/*
 * A ringer item that also reports whether it has priority.
 */
namespace DrameNix.Common.Components.Ringer
{
	public interface IPrioritizedRingerItem : IRingerItem
	{
		bool IsPriority { get; }
	}
}
