namespace MineTra.Contracts
{
    public enum C9RecButtonType
    {
        /// <summary>
        /// Values follow declaration order from 0, so reordering changes every recorded type.
        /// </summary>
        C9_Rec_Shout,
        C9_Rec_Ring,
        C9_Rec_Intercom,
        C9_Rec_Hoot,
        C9_Rec_Sfu_Hoot,
        C9_Rec_Sip,
    }
}
