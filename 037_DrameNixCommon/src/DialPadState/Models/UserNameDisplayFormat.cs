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
        None
    }
}
