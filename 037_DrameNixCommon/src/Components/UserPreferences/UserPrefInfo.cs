/*
 * Groups the preference sections under one object, one property per section. None is created here,
 * so each stays null until set or deserialized.
 */
namespace DrameNix.Common.Components.UserPreferences
{
    public class UserPrefInfo
    {
        #region Public Properties
        public General General { get; set; }
        public Audio Audio { get; set; }
        public Network Network { get; set; }
        public Codec Codec { get; set; }
        public Misc Misc { get; set; }
        public AudioSpkr AudioSpkr { get; set; }
        public CodecSpkr CodecSpkr { get; set; }
        public Pbx Pbx { get; set; }
        public Broadcast Broadcast { get; set; }
        public CallAnalytics CallAnalytics { get; set; } 
        #endregion
    }
}
