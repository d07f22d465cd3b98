namespace MineTra.Contracts
{
    public enum GrpcLoginCode
    {
        /// <summary>
        /// GRPCException is 0, so an unset code does not read as Success.
        /// </summary>
        GRPCException,
        AuthenticationFailure,
        UserInfoNull,
        Success,

        // Added from the callers: the gateway (015) names these same values so.
        OK = Success,

        // Added from the callers: no part holds these values; their numbers are this build's own.
        OtherError = 4,
        RpcOpenStreamError = 5
    }
}
