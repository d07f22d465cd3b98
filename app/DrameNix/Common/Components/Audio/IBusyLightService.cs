/*
 * Declares the busy light link. Logon and Logoff bracket its use, RefreshConnections and
 * RefreshDnd push call state and the three Dnd flags, and read-only flags and status strings
 * report back.
 */
using System.Collections.Generic;
using System.Windows.Input;
using DrameNix.Common.DialPadState.CallConnections;

namespace DrameNix.Common.Components.Audio
{
    public interface IBusyLightService
    {
        void Logon();
        void Logoff();

        bool IsConnected { get; }
        bool IsHub { get; }
        string ShortStatus { get; }
        string Status { get; }
        void RefreshConnections(IList<IConnection> connections);
        void RefreshDnd(bool globalDnd, bool pbxDnd, bool intercomDnd);
        void Refresh();

        ICommand BusylightLinkCommand { get; }
    }
}
