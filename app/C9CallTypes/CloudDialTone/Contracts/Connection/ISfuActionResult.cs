/*
 * Returns an SFU conference id together with the connections that stay in that conference.
 */
namespace C9CallTypes.CloudDialTone.Contracts.Connection
{
    using System.Collections.Generic;

    public interface ISfuActionResult
    {
        string ConferenceId { get; }

        IList<ICloudDialToneConnection> ConnectionsToRemainInSfu { get; }
    }
}
