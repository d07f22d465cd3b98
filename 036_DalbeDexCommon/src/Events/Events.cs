using DalbeDex.Common.Models;
using DrameNix.Common.Events;
using Prism.Events;
using DrameNix.Common.Components.Core;
using PbxConnectType = C9CallTypes.Pbx.Contracts.Services.PbxServices.Models.PbxConnectType;

namespace DalbeDex.Common.Events
{
    /// <summary>
    /// App-wide Prism events carrying string payloads.
    /// </summary>
    public class ActiveCallEnded : PubSubEvent<string>
    {
    }

    public class CallHistoryEvent : PubSubEvent<string>
    {
    }

    public class FavouriteCallHistoryEvent : PubSubEvent<string>
    {
    }

    public class ClosePbxFlyout : PubSubEvent<FlyoutLocation>
    {
    }

    public class ContactConnect : PubSubEvent<ConnectInfo>
    {
    }

    /// <summary>
    /// Payload telling subscribers which number and contact to connect, and how to connect.
    /// </summary>
    public class ConnectInfo
    {
        public string PreferredNumber { get; set; }
        public string FarEndContactName { get; set; }
        public long ContactId { get; set; }
        public PhoneNumberType PhoneNumberType { get; set; }
        public PbxConnectType ConnectType { get; set; }
    }

    /// <summary>
    /// This event is used for overriding the behavior of the contact search control.
    /// This allows us to disable the control and still be able to do
    /// search with the ability to place call with the provided search string and the correct contact.
    /// </summary>
    public class ContactSearch : PubSubEvent<ContactSearchInfo>
    {
    }

    /// <summary>
    /// Search text, plus whether Enter triggered the search.
    /// </summary>
    public class ContactSearchInfo
    {
        public string SearchString { get; set; }
        public bool IsEnterKeyPress { get; set; }
    }

    /// <summary>
    /// This event is used to return the control to the search after searching from the dial tone screen.
    /// </summary>
    public class DtIncomingCall : PubSubEvent<DialToneIncomingCallInfo>
    {
    }

    /// <summary>
    /// Raised with the contact to open for editing.
    /// </summary>
    public class EditContactEvent : PubSubEvent<ContactInfo>
    {
    }

    /// <summary>
    /// Raised when no devices are available.
    /// </summary>
    public class NoDevices : PubSubEvent<string>
    {
    }
}
