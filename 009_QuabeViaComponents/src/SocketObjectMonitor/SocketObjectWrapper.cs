/*
 * Pairs a socket object, which must not be null, with the time it is recorded under. The
 * one-argument constructor stamps it with the local current time.
 */
using System;
using MineTra.Contracts.Gateway.Models;

namespace QuabeVia.Components.SocketObjectMonitor
{
    public class SocketObjectWrapper
    {
        public SocketObjectWrapper(SocketObject socketObject)
            : this(socketObject, DateTime.Now) { }

        public SocketObjectWrapper(SocketObject socketObject, DateTime timestamp)
        {
            SocketObject = socketObject ?? throw new ArgumentNullException("socketObject");
            Timestamp = timestamp;
        }

        public DateTime Timestamp { get; }
        public SocketObject SocketObject { get; }
    }
}
