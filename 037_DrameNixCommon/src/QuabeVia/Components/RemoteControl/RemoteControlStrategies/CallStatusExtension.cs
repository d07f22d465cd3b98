/*
 * Decides whether a new CallStatus differs enough from the previous one to be worth reporting, in
 * two variants. Both count a null previous status as a change when a current one exists. Each then
 * throws if an identity field differs, and compares device, label and status code, then
 * CallProperties, then the active users. CdtHasChanges checks dial-tone appearance instead of
 * button and reference number. It returns early when both statuses are hung up, and counts a
 * StatusChangeCode difference only when stateChange is set.
 */
namespace QuabeVia.Components.RemoteControl.RemoteControlStrategies;

using System;
using System.Linq;
using DrariRia.Dto;

public static class CallStatusExtension
{
    public static bool HasChanges(this CallStatus previousStatus, CallStatus currentStatus)
    {
        // A null previous status is a change only if a current one exists; a non-null
        // previousStatus needs a non-null currentStatus, because it is dereferenced below.
        if (previousStatus == null)
        {
            return currentStatus != null;
        }

        // ButtonId and C9RefNumber must stay the same; a mismatch throws instead of counting as a
        // change.
        if (previousStatus.ButtonId != currentStatus.ButtonId || previousStatus.ConnectionId.C9RefNumber != currentStatus.ConnectionId.C9RefNumber)
        {
            throw new Exception($"Invalid CallStatus Information, ButtonId or C9RefNum has changed. PreviousStatus ButtonId {previousStatus.ButtonId} C9RefNumber {previousStatus.ConnectionId.C9RefNumber}. CurrentStatus ButtonId {currentStatus.ButtonId} C9RefNumber {currentStatus.ConnectionId.C9RefNumber}");
        }

        if (previousStatus.Device != currentStatus.Device ||
            previousStatus.ButtonLabel != currentStatus.ButtonLabel ||
            previousStatus.CallStatusCode != currentStatus.CallStatusCode)
        {
            return true;
        }

        if (!previousStatus.CallProperties.Equals(currentStatus.CallProperties))
        {
            return true;
        }

        // Users match only when the counts are equal and each previous user is found by UserId
        // with the same IsTalking flag. For example, previous {A talking, B silent} against
        // current {A talking, C silent} finds no B and returns true.
        if (previousStatus.ActiveUsers.Count == currentStatus.ActiveUsers.Count)
        {
            foreach (var oldUser in previousStatus.ActiveUsers)
            {
                var user = currentStatus.ActiveUsers.FirstOrDefault(u => u.UserId == oldUser.UserId);
                if (user == null || oldUser.IsTalking != user.IsTalking)
                {
                    return true;
                }
            }

            return false;
        }

        return true;
    }

    public static bool CdtHasChanges(this CallStatus previousStatus, CallStatus currentStatus, bool stateChange)
    {
        if (previousStatus == null)
        {
            return currentStatus != null;
        }

        // This check runs before the appearance guard, so two hung-up statuses never throw, even
        // if their appearance differs.
        if (previousStatus.CallStatusCode == StatusCode.Hungup && currentStatus.CallStatusCode == StatusCode.Hungup)
        {
            // Both statuses are Hungup, so no change is reported.
            return false;
        }

        if (previousStatus.DialToneInfo.Appearance != currentStatus.DialToneInfo.Appearance)
        {
            throw new Exception($"Invalid CallStatus Information, Appearance has changed. PreviousStatus Appearance {previousStatus.DialToneInfo.Appearance}. CurrentStatus Appearance {currentStatus.DialToneInfo.Appearance}");
        }

        // && binds tighter than ||, so a StatusChangeCode difference counts only when stateChange
        // is true.
        if (previousStatus.Device != currentStatus.Device ||
            previousStatus.ButtonLabel != currentStatus.ButtonLabel ||
            previousStatus.CallStatusCode != currentStatus.CallStatusCode ||
            previousStatus.StatusChangeCode != currentStatus.StatusChangeCode && stateChange)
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
                if (user == null || oldUser.IsTalking != user.IsTalking)
                {
                    return true;
                }
            }

            return false;
        }

        return true;
    }
}
