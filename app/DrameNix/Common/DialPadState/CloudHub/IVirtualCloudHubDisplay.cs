/*
 * A virtual CloudHub display identified by an integer index.
 */
namespace DrameNix.Common.DialPadState.CloudHub {
    public interface IVirtualCloudHubDisplay {
        int Index { get; }
    }
}
