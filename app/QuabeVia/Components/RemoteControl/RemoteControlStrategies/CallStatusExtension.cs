/*
 * Compares two snapshots of a call status to decide whether anything that matters to the client
 * changed. HasChanges and CdtHasChanges run their checks in the same order: null handling, an
 * identity guard that throws, scalar fields, call properties, and then the active users.
 * CdtHasChanges differs in three ways. It treats two Unreachable snapshots as unchanged. It guards
 * the dial tone appearance instead of the button and reference number. It counts a status change
 * code difference only when stateChange is true.
 */
using DrariRia.Dto;
using System.Linq;

namespace QuabeVia.Components.RemoteControl.RemoteControlStrategies
{
    public static class CallStatusExtension
    {
        /// <summary>
        /// HasChanges should return true if there are changes in properties that affect the state of the client
        /// </summary>
        public static bool HasChanges(this CallStatus previousStatus, CallStatus currentStatus)
        {
            // Null to non-null counts as a change and null to null does not. Non-null to null is
            // always a change.
            if (null == previousStatus)
            {
                return null != currentStatus;
            }

            if (null == currentStatus)
            {
                return true;
            }

            // Both snapshots must describe the same button and connection reference. A mismatch
            // throws instead of returning a result.
            if ((previousStatus.ButtonId != currentStatus.ButtonId) ||
                (previousStatus.ConnectionId.C9RefNumber != currentStatus.ConnectionId.C9RefNumber))
            {
                throw new System.Exception(
                    $"Invalid CallStatus Information, ButtonId or C9RefNum has changed. PreviousStatus ButtonId {previousStatus.ButtonId} C9RefNumber {previousStatus.ConnectionId.C9RefNumber}. CurrentStatus ButtonId {currentStatus.ButtonId} C9RefNumber {currentStatus.ConnectionId.C9RefNumber}");
            }

            if (
                previousStatus.Device != currentStatus.Device ||
                previousStatus.ButtonLabel != currentStatus.ButtonLabel ||
                previousStatus.CallStatusCode != currentStatus.CallStatusCode)
            {
                return true;
            }

            if (!previousStatus.CallProperties.Equals(currentStatus.CallProperties))
            {
                return true;    
            }

            // Users are matched by UserId, and only their IsTalking flags are compared. With the
            // same two users where one starts talking, the result is true. A different count
            // returns true without comparing users.
            if (previousStatus.ActiveUsers.Count == currentStatus.ActiveUsers.Count)
            {
                foreach (var oldUser in previousStatus.ActiveUsers)
                {
                    var user = currentStatus.ActiveUsers.FirstOrDefault(u => u.UserId == oldUser.UserId);
                    if ((user == null) || (oldUser.IsTalking != user.IsTalking))
                    {
                        return true;
                    }
                }

                // Equal counts, with every previous user found and unchanged, mean no change. If
                // UserIds repeat in the current list, the first match is the one compared.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Are there any changes that would affect the dial tone/ringing state of the connection
        /// </summary>
        public static bool CdtHasChanges(this CallStatus previousStatus, CallStatus currentStatus,
            bool stateChange)
        {
            if (null == previousStatus)
            {
                return null != currentStatus;
            }

            if (null == currentStatus)
            {
                return true;
            }

            // This check comes before the appearance guard, so two Unreachable snapshots return
            // false even when their appearances differ.
            if (previousStatus.CallStatusCode == StatusCode.Unreachable &&
                         currentStatus.CallStatusCode == StatusCode.Unreachable)
            {
                return false;
            }

            // If the dial tone/ringing state changes, something would have to change
            // about the status information. If it doesn't its unexpected and we aren't sure
            // how to handle it.
            if (previousStatus.DialToneInfo.Appearance != currentStatus.DialToneInfo.Appearance)
            {
                throw new System.Exception(
                    $"Invalid CallStatus Information, Appearance has changed. PreviousStatus Appearance {previousStatus.DialToneInfo.Appearance}. CurrentStatus Appearance {currentStatus.DialToneInfo.Appearance}");
            }

            if (
                previousStatus.Device != currentStatus.Device ||
                previousStatus.ButtonLabel != currentStatus.ButtonLabel ||
                previousStatus.CallStatusCode != currentStatus.CallStatusCode ||
                !(previousStatus.StatusChangeCode == currentStatus.StatusChangeCode) && stateChange)
            {
                return true;
            }

            if (!previousStatus.CallProperties.Equals(currentStatus.CallProperties))
            {
                return true;
            }

            if (previousStatus.ActiveUsers.Count == currentStatus.ActiveUsers.Count)
            {
                foreach (var oldUser in previousStatus.ActiveUsers)
                {
                    var user = currentStatus.ActiveUsers.FirstOrDefault(u => u.UserId == oldUser.UserId);
                    if ((user == null) || (oldUser.IsTalking != user.IsTalking))
                    {
                        return true;
                    }
                }

                return false;
            }

            return true;
        }
    }
}
