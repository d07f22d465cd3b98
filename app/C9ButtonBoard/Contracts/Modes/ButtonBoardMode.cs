/*
 * Names the board's modes; each IButtonBoardMode reports one through its Mode property.
 */
namespace C9ButtonBoard.Contracts.Modes
{
    public enum ButtonBoardMode
    {
        Standard,
        Menu,
        AdjustVolume,
        Silence,
        Index,
        MuteC2C,
        RingDownPrivacy
    }
}
