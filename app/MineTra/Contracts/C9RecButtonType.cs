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

        // Members below are added from CallButtonTypes, which maps call types onto these values;
        // NA stands for call types that have no recording type of their own.
        NA,
        ShoutDown = C9_Rec_Shout,
        RingDown = C9_Rec_Ring,
        Intercom = C9_Rec_Intercom,
        Hoot = C9_Rec_Hoot
    }
}
