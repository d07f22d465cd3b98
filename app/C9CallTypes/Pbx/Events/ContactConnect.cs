/*
 * Declares a Prism event whose ConnectInfo payload bundles a contact's preferred number, far-end
 * name, numeric id, phone number type and PBX connect type for subscribers to read.
 */
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using DrameNix.Common.Components.Core;
using Prism.Events;

namespace C9CallTypes.Pbx.Events
{
    public class ContactConnect : PubSubEvent<ConnectInfo>
    {
    }

    public class ConnectInfo
    {
        public string PreferredNumber { get; set; }

        public string FarEndContactName { get; set; }

        public long ContactId { get; set; }

        public PhoneNumberType PhoneNumberType { get; set; }

        public PbxConnectType ConnectType { get; set; }
    }
}
