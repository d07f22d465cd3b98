using MineTra.Contracts;

namespace DrameNix.Common.Components.Gateway
{
    /// <summary>
    /// Identifies a channel button by its DORBEDEX reference number and its group.
    /// </summary>
    public interface IButtonArr
    {
        /// <summary>
        /// The key used for channel calls that take a c9RefNum.
        /// </summary>
        string C9RefNum { get; }
        /// <summary>
        /// Passed as the groupID when subscribing to the channel.
        /// </summary>
        int GroupId { get; }
    }
}
