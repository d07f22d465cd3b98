/*
 * Extends the dial pad item with the dial-tone view: an observable list of active calls, tab
 * visibility flags, the open tab, and an embedded speed dial and button pad. Its refresh methods
 * take the connection list and a device target.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.Pbx;

namespace DrameNix.Common.CallWell
{
    public interface ICallWellDialToneDialPadItem : ICallWellDialPadItem
    {
        ObservableCollection<IConnection> ActiveCalls { get; }
        bool CanShowActiveCalls { get; set; }
        /// <summary>
        /// Unlike the other three CanShow flags, this one has no setter.
        /// </summary>
        bool CanShowDialPad { get; }
        bool CanShowRecent { get; set; }
        bool CanShowSpeedDial { get; set; }
        bool IsToneMode { get; set; }
        ICallWellDialPadSpeedDial SpeedDial { get; }
        DialPadTab OpenTab { get; set; }
        ICallWellDialPadButtonPad DialPadButtonPad { get; }
        DialPadMode DialPadState { get; }

        void RefreshActiveCalls(IList<IConnection> connections, AudioDeviceTarget device);
        void RefreshDialPadProgressCallWell(AudioDeviceTarget openPosition);
    }
}
