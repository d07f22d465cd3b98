/*
 * Log-off events: LogOff carries a LogOffMessage with its text and a ClearMessage flag that
 * defaults to true, while the schedule events either pass a header and body text for a balloon or
 * carry nothing to close it.
 */
using Prism.Events;

namespace DrameNix.Common.Events
{
	public class LogOff : PubSubEvent<LogOffMessage> { }

	public class LogOffMessage : PubSubEvent<string>
	{
		public LogOffMessage(string message, bool clearMessage = true)
		{
			Message = message;
			ClearMessage = clearMessage;
		}

		public string Message { get; }
		public bool ClearMessage { get; }
	}

	public class LogOffScheduleBalloonNotificationEvent : PubSubEvent<LogOffScheduleBalloonNotificationEventInfo> { }

	public class LogOffScheduleCloseBalloonEvent : PubSubEvent { }

	public class LogOffScheduleBalloonNotificationEventInfo
	{
		public LogOffScheduleBalloonNotificationEventInfo(string headerText, string bodyText)
		{
			HeaderText = headerText;
			BodyText = bodyText;
		}

		public string HeaderText { get; }
		public string BodyText { get; }
	}
}
