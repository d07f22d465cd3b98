/*
 * Prism pub-sub event whose payload is a single Int32 value.
 */
using System;
using Prism.Events;

namespace QuabeVia.Events
{
    public class NewConnectionEvent : PubSubEvent<Int32>
    {
    }
}
