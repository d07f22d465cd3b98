/*
 * Key action flags, where KeyStroke is 0 and so means that neither the down bit nor the up bit is
 * set.
 */
using System;

namespace C9UIAutomation.Elements
{
    [Flags]
    public enum KeyActionType
    {
        KeyStroke = 0,
        KeyDown = 1,
        KeyUp = 2
    }
}
