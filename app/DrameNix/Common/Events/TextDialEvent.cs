/*
 * Prism event carrying a TextDialParam with a settable phone number and dial type.
 */
using Prism.Events;

namespace DrameNix.Common.Events
{
	public class TextDialEvent : PubSubEvent<TextDialParam> { }

	public class TextDialParam
	{
		public string PhoneNumber { get; set; }
		public TextDialType DialType { get; set; }
	   
	}
}
