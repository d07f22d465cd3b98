/*
 * Single-bit ulong flags combined with OR; for example, EnableSysTrayBatteryMeter |
 * EnableWakeOnRing is 0x9.
 */
using System;

namespace DrameNix.Common.Components.Performance.PowerSettings.Windows
{
    [Flags]
    public enum GlobalFlags : ulong
    {
        EnableMultiBatteryDisplay = 0x2,
        EnablePasswordLogon = 0x4,
        EnableSysTrayBatteryMeter = 0x1,
        EnableWakeOnRing = 0x8,
        EnableVideoDimDisplay = 0x10
    }
}
