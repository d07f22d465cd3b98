/*
 * Mouse action bit flags: Click is Down | Up, which is 3, and DoubleClick is Click | 4, which is
 * 7.
 */
using System;

namespace C9UIAutomation.Elements
{
    [Flags]
    public enum MouseButtonAction
    {
        None = 0,

        Down = 1 << 0,
        Up = 1 << 1,
        Click = Down | Up,
        
        DoubleClick = Click | 1 << 2,
    }
}
