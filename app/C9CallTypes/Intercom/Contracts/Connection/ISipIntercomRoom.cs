// Stands in for the SIP intercom room contract: the members SipIntercomRoom implements and its callers read.
namespace C9CallTypes.Intercom.Contracts.Connection
{
    public interface ISipIntercomRoom
    {
        string C9RefNum { get; set; }

        string SocketId { get; set; }
    }
}
