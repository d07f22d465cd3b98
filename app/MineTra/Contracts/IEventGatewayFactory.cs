namespace MineTra.Contracts
{
    /// <summary>
    /// Supplies the main gateway plus a separate gateway instance for VDI recording.
    /// </summary>
    public interface IEventGatewayFactory
    {
        /// <summary>
        /// Must be called before either gateway property is read.
        /// </summary>
        void Initialize();

        /// <summary>
        /// The primary gateway used for all normal media operations.
        /// </summary>
        IEventGateway EventGateway { get; }

        /// <summary>
        /// A second gateway, kept apart from the primary one, used for recording in VDI mode.
        /// </summary>
        IEventGateway EventGatewayForVdiRec { get; }

        /// <summary>
        /// The gateway service through which the login step signs the user in to the media
        /// gateway over gRPC.
        /// </summary>
        DrameNix.Common.Components.Gateway.IGatewayService PublicGatewayService { get; }
    }
}
