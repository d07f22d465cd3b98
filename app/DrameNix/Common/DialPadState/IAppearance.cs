/*
 * Dial pad item with a settable integer instance id.
 */
namespace DrameNix.Common.DialPadState
{
    public interface IAppearance : IDialPadItem
    {
        int InstanceId { get; set; }
    }
}
