namespace DrameNix.Common.Components.Gateway
{
    /// <summary>
    /// Model for interact between auth and webrtc event gateway.
    /// </summary>
    public interface ILoginInfo
    {
        /// <summary>
        /// Carries the name and ID fields that are passed to IEventGateway.Login.
        /// </summary>
        string LastName { get; }
        string FirstName { get; }
        int UserId { get; }
        string FirmName { get; }
        int FirmId { get; }
    }
}
