/*
 * Immutable pair of a socket object and its timestamp; the one-argument constructor stamps the
 * current local time, and a null object is rejected.
 */
using MineTra.Contracts.Gateway.Models;
using System;

namespace QuabeVia.Components.SocketObjectMonitor
{
	public class SocketObjectWrapper
	{
		public SocketObjectWrapper(SocketObject socketObject) : this(socketObject, DateTime.Now) { }

		public SocketObjectWrapper(SocketObject socketObject, DateTime timestamp)
		{
			if (socketObject == null)
				throw new ArgumentNullException(nameof(socketObject));
			this.SocketObject = socketObject;
			this.Timestamp = timestamp;
		}

		public DateTime Timestamp { get; }
		public SocketObject SocketObject { get; }
	}
}
