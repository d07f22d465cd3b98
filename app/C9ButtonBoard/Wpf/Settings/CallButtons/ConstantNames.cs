// Written from its callers, the board editor's function buttons: the ids and labels of the
// board's function keys, as the button board mapping service (012) maps them and the go-to-page
// key shows page 1 ("GO HOME").
namespace C9ButtonBoard.Wpf.Settings.CallButtons
{
    public static class ConstantNames
    {
        public const string CallRelease = "Call Release";
        public const string DialPad = "DialPad";
        public const string DynamicIntercom = "Dynamic Intercom";
        public const string GoHome = "GO HOME";
        public const string GotoPage = "GOTO PAGE";
        public const string HandsetToggle = "Handset Toggle";
        public const string IcmDnD = "ICM DnD";
        public const string Replay = "REPLAY";
        public const string SilenceAll = "Silence All";
        public const string SilenceShout = "Silence Shout";
    }
}
