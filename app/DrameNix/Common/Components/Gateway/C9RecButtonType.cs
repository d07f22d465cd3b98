namespace DrameNix.Common.Components.Gateway
{
    /// <summary>
    /// Based on the order from the Gateway Common Data document
    /// </summary>
    public enum C9RecButtonType
    {
        /// <summary>
        /// The order is fixed, so reordering would change the underlying values.
        /// </summary>
        C9_Rec_Shout,
        C9_Rec_Ring,
        C9_Rec_Intercom,
        C9_Rec_Hoot,
        C9_Rec_Sip
    }
}
