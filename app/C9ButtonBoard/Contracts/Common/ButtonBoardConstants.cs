namespace C9ButtonBoard.Contracts.Common
{
    public class ButtonBoardConstants
    {
        /// <summary>
        /// Milliseconds.
        /// </summary>
        public const int DeviceConnectTimeout = 3000;
    }

    public class C9ButtonBoardConstants : ButtonBoardConstants
    {
        public const string Name = "C9ButtonBoard";
        //Actual button count
        public const int ButtonCount = 24;
        public const int DefaultPageCount = 25; //Page count without index page suffix
        public const int ExtendedPagesCount = 200;

        /// <summary>
        /// Indexes 10000 and above are far beyond any paged key index, so they cannot collide with
        /// a real key.
        /// </summary>
        public const int CallReleaseIndex = 10000; //The button index used for release call button
        public const int DualHandsetToggleIndex = 10001; //The button index used for dual handset toggle button
        public const int TransferHoldIndex = 10002;
        public const int ConferenceHoldIndex = 10003;

        public const int C2CDnD = 10004;
    }

    public class Akai : ButtonBoardConstants
    {
        public const string Name = "LPD8";
        public const int ButtonCount = 8;
    }

    public class Arturia : ButtonBoardConstants
    {
        public const string Name = "Arturia BeatStep";
        public const int ButtonCount = 16;
    }
}
