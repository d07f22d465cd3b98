namespace DrameNix.Common.DialPadState
{
    /// <summary>
    /// Approval state of a connection request.
    /// </summary>
    public enum ConnectionState
    {
        NotRequested,
        Pending,
        Approved,
        Denied,
        // Added from its callers.
        Unapproved
    }
}
