/*
 * Names the busy indicator's visual state groups and states as constants. VisualStateManager looks
 * states up by name, so each string has to equal the name used in the control template.
 */
using System;
using System.Windows.Media.Animation;

namespace DrameNix.Common.Controls.BusyIndicator.Implementation
{
    /// <summary>
    /// Describes the visual states of an <see cref="C9BusyIndicator"/>
    /// </summary>
    internal static class VisualStates
    {
        public const String GroupBusyStatus = "BusyStatusStates";

        public const String StateBusy = "Busy";

        public const String StateIdle = "Idle";

        public const String GroupVisibility = "VisibilityStates";

        public const String StateVisible = "Visible";

        public const String StateHidden = "Hidden";
    }
}
