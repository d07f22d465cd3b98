/*
 * Reports a shout connection result, where ToConnect holds the connection to bring up and its log
 * section names that connection or says Empty.
 */
using C9CallTypes.ShoutDown.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;

namespace C9CallTypes.ShoutDown.Connection;

public class ShoutDownConnectionResult : ConnectionResultBase, IConnectionResult<IShoutDownConnection>
{
    public IShoutDownConnection ToConnect { get; set; }
    /// <summary>
    /// The getter always reports AlreadyConnected, and anything assigned is discarded.
    /// </summary>
    public override ReleaseReason ReleaseReason { get => ReleaseReason.AlreadyConnected; set { } }

    public override string GenerateLog(string identifier)
    {
        // A null base log becomes an empty string, so callers always get text.
        return base.GenerateLog(identifier) ?? "";
    }
    
    /// <summary>
    /// The connection's own log follows on a new line after a dash.
    /// </summary>
    protected override string LogToConnect(string identifier)
    {
        return ToConnect != null
            ? "ToConnect: \n - " + ((ILogInfo) ToConnect).GenerateLog(identifier)
            : "ToConnect: Empty";
    }
}
