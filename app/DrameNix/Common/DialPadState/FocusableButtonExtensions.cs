/*
 * Decides whether a button shows the focus-mode volume level. That needs focus mode on, at least
 * one active call reference, a button that is not idle or offline for its call type, and a button
 * that is not itself among the active references.
 */
using MineTra.Contracts;
using C9StateMachine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrameNix.Common.DialPadState
{
    public static class FocusableButtonExtensions
    {
        public static bool ShowFocusVolume(
            bool isButtonIdleOrOffline,
            bool isFocusMode,
            IList<string> currentActiveRefs,
            string c9RefNum)
        {
            // Example: with focus mode on, active refs {"A"} and a non-idle button, "B" returns
            // true and "A" returns false.
            if (!isFocusMode) return false;
            if (!currentActiveRefs.Any() || isButtonIdleOrOffline) return false;
            //show the level for the selected button
            if (currentActiveRefs.Any() && currentActiveRefs.Contains(c9RefNum)) return false;

            return true;
        }


        public static bool IsButtonIdleOrOffline(CallType callType, IConnectionState state)
        {
            // Each cast assumes the state type matches the call type; a mismatch throws
            // InvalidCastException. For shout-down and hoot, IsActive counts the same as offline,
            // and every other call type returns false.
            if (callType == CallType.ShoutDown && (((ShoutDownState)state).IsActive || ((ShoutDownState)state).IsOffline)) return true;
            if (callType == CallType.Intercom && (((IntercomState)state).IsIdle || ((IntercomState)state).IsOffline || ((IntercomState)state).IsURing)) return true;
            if (callType == CallType.Hoot && (((HootState)state).IsActive || ((HootState)state).IsOffline)) return true;
            return false;
        }

        public static bool ShowFocusVolume(this IFocusModeFocusable button, IConnectionState state)
        {
            return ShowFocusVolume(IsButtonIdleOrOffline(button.CallType, state), button.FocusMode, button.CurrentActiveCallRefs, button.C9RefNum);
        }
    }
}
