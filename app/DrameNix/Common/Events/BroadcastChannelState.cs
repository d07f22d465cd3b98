/*
 * Prism event carrying a BroadcastState payload; its Title can be changed later, while Bid and
 * IsPlay are fixed by the constructor.
 */
using Prism.Events;

namespace DrameNix.Common.Events
{
	public class BroadcastChannelState : PubSubEvent<BroadcastState> { }

	public class BroadcastState
	{
		public BroadcastState(string title, string bid, bool isPlay)
		{
			Title = title;
			Bid = bid;
			IsPlay = isPlay;
		}

		public string Title { get; set; }

		public string Bid { get; private set; }
		public bool IsPlay { get; private set; }
	}
}
