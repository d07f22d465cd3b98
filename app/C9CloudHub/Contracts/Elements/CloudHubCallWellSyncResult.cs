/*
 * Defines combinable sync outcomes as bit flags. For example, RefreshUi | RefreshTimer equals
 * 0b00101, which is 5. NoRefresh is zero, so it only means no bit is set.
 */
using System;

namespace C9CloudHub.Contracts.Elements
{
    [Flags]
    public enum CloudHubCallWellSyncResult
    {
        NoRefresh = 0b00000,
        RefreshUi = 0b00001,
        RefreshNavigators = 0b00010,
        RefreshTimer = 0b00100
    }
}
