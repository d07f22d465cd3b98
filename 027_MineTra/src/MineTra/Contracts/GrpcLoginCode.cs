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
        Success
    }
}
