/*
 * Describes a CDT dial pad item with its button store and CDT manager, its own and its peer's
 * box-on state, activity list refresh, and a trader button state cache.
 */
using C9ButtonBoard.Contracts;
using DrameNix.Common.DialPadState;

namespace QuabeVia.Components.Cdt
{
    public interface ICdtDialPadItem : IDialPadItem
    {
        IButtonStore ButtonStore { get; }
        ICdtManager CdtManager { get; }
        CdtBoxState SelfBoxOnState { get; set; }
        CdtBoxState PeerBoxOnState { get; set; }

        void TryUpdateActivitiesList();
        ITraderButtonStateCache GenerateStateCache();
    }
}
