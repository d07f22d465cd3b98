/*
 * Lists hub speeds in ascending order. Unknown is 0, so an uninitialized value reads as Unknown.
 */
namespace C9CloudHub.Contracts
{
    public enum UsbHubConnectionSpeed
    {
        Unknown,
        Low,
        Full,
        High,
        Super,
        SuperPlus
    }
}
