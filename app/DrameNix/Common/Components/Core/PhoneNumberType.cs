namespace DrameNix.Common.Components.Core
{
    /// <summary>
    /// DO NO CHANGE ENUM VALUES< WILL CAUSE ISSUE WITH DATABASE > 
    /// </summary>
    public enum PhoneNumberType
    {
        /// <summary>
        /// Unknown is 9, not 3, so the values are not contiguous. Do not infer a range from the
        /// member count.
        /// </summary>
        Business = 0,
        Mobile = 1,
        Home = 2,
        Unknown = 9,
        // Members below are added from the callers; they take the values after Unknown.
        None,
        Work,
        Cell,
        Invalid,
        Route,
        All
    }
}
