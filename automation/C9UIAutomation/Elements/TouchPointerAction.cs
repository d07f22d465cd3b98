/*
 * Touch pointer bit flags: Tap is Down | Up, which is 3, and DoubleTap is Tap | 4, which is 7.
 */
using System;

namespace C9UIAutomation.Elements
{
    [Flags]
    public enum TouchPointerAction
    {
        None = 0,

        // Contact
        Down = 1 << 0,
        Up = 1 << 1,
        Tap = Down | Up,
        
        DoubleTap = Tap | 1 << 2,

        // Hover
        HoverDown = 1 << 3,
        /// <summary>
        /// The value is 8 | 1, which is 9, so HoverUp also carries the Down bit, and a
        /// HasFlag(Down) test on it returns true.
        /// </summary>
        HoverUp = HoverDown | Down,
    }
}
