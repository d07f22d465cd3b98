/*
 * Declares a disposable network monitor with four events, two of which carry
 * InternetConnectionChangesEventArgs, plus a synchronous availability check and a probe call.
 */
using System;

namespace DrameNix.Common.Components.Core
{
    public interface INetworkConnectivityService: IDisposable
    {
        event Action InternetAvailable;
        event Action<InternetConnectionChangesEventArgs> WiredInternetAvailable;
        event Action<InternetConnectionChangesEventArgs> WirelessInternetAvailable;
        event Action NoInternetConnection;
        bool IsNetworkAvailable();
        void ProbeInternetConnection();
    }
}
