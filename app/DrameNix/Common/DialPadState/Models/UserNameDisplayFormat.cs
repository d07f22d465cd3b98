namespace DrameNix.Common.DialPadState.Models {
    /// <summary>
    /// Ways a user's name can be shown on screen.
    /// </summary>
    public enum UserNameDisplayFormat {
        UserName,
        LastName,
        LastNameAndUserName,
        FirmName,
        LastNameAndUserId,

        // Added from the callers: the hoot button names no one under this format.
        None,

        // Added from the callers: no part holds these values; their numbers are this build's own.
        DefaultWithNt,
        DefaultWithNoPrefixWithNickname
    }
}
