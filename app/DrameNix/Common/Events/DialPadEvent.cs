using System;
using Prism.Events;

namespace DrameNix.Common.Events
{
    /// <summary>
    /// This class let you know which one of the buttons was pressed on the ButtonDialPadControl.
    /// </summary>
    public class DialPadEvent : PubSubEvent<String> { }
}
