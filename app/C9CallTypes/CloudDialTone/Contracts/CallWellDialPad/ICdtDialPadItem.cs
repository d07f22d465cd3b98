/*
 * Extends a dial pad item with its button store, its manager and two box-on states, one for the
 * local user and one for the peer.
 */
namespace C9CallTypes.CloudDialTone.Contracts.CallWellDialPad
{
    using C9CallTypes.CloudDialTone.Contracts.Services;

    using DrameNix.Common.DialPadState;

    public interface ICdtDialPadItem : IDialPadItem
    {
        IButtonStore ButtonStore { get; }

        ICdtManager CdtManager { get; }

        CdtBoxState SelfBoxOnState { get; set; }

        CdtBoxState PeerBoxOnState { get; set; }

        void TryUpdateActivitiesList();
    }

    /// <summary>
    /// Two values only: a side is either on the standard state or boxed on.
    /// </summary>
    public enum CdtBoxState
    {
        Standard,
        BoxOn
    }
}
