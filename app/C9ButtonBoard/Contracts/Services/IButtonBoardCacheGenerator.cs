// Stands in for the key state snapshot factory, as ButtonBoardCacheGenerator (012) implements it.
using C9ButtonBoard.Contracts.Elements.Buttons.Cache;
using DrameNix.Common.DialPadState;

namespace C9ButtonBoard.Contracts.Services
{
    public interface IButtonBoardCacheGenerator
    {
        /// <summary>
        /// Null for items that keep no snapshot.
        /// </summary>
        ITraderButtonStateCache GenerateStateCache(IDialPadItem item);
    }
}
