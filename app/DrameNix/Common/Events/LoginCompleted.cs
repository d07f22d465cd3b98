/*
 * Two Prism events: one carries a UserInfo, the other a string.
 */
using DrameNix.Common.Components.Gateway;
using Prism.Events;

namespace DrameNix.Common.Events
{
	public class LoginCompleted : PubSubEvent<UserInfo> { }

	public class RestLoginCompleted : PubSubEvent<string> { }
}
