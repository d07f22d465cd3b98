/*
 * Owns the trader's dial pad and call-well items. DialPadItem and OpenPosition expose the pad and
 * its device target. OnToggleDialPad and OnToggleDynamicGroupIntercomDialPad take the toggle
 * source, device, an extension or user list and the auto-hold flag, and return an
 * IConnectionResult. CalculateCallWellItems takes the connections and a dial-pad result,
 * GetCallWellItemByDevice looks one item up, and NotifyCallWellReady takes the underlying
 * connection.
 */
using System.Collections.Generic;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;

namespace DrameNix.Common.CallWell
{
    public interface ITraderDialPadService
    {
        ICallWellDialPadItem DialPadItem { get; }
        AudioDeviceTarget OpenPosition { get; }
        void ExecuteOpenDialPadAction(IDialPadActionResult dialPadActionResult, IList<IConnection> allConnections);
        void Close();
        string GetSelectedExtension();
        void ClearDialPad(AudioDeviceTarget device);
        void DialPadBackSpace(AudioDeviceTarget device);
        bool IsDialPadOpen();
        /// <summary>
        /// Returns the richer dial-tone view of the pad, which extends ICallWellDialPadItem.
        /// </summary>
        ICallWellDialToneDialPadItem GetCallWellDialToneDialPadItem();

        IConnectionResult OnToggleDialPad(
            ToggleDialToneDialPadFrom toggleFrom, AudioDeviceTarget device, string extension,
            string preferredLineAppearance,
            bool cdtAutoHold);

        IConnectionResult OnToggleDynamicGroupIntercomDialPad(
            ToggleIntercomDialPadFrom toggleFrom,
            AudioDeviceTarget device,
            IEnumerable<string> users,
            bool cdtAutoHold);

        void CalculateCallWellItems(IList<IConnection> connections, IDialPadActionResult dialPadActionResult);
        ICallWellItem GetCallWellItemByDevice(AudioDeviceTarget device);
        void NotifyCallWellReady(IConnectionUnderlying underlying);
    }
}
