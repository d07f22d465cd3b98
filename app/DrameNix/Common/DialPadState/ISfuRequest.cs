/*
 * An identified request that holds a string-keyed dictionary of SfuInfo.
 */
using DrameNix.Contracts;
using System.Collections.Generic;

namespace DrameNix.Common.DialPadState
{
    public interface ISfuRequest : IRequestWithId
    {
        Dictionary<string, SfuInfo> SfuSocketIds { get; }
    }
}
