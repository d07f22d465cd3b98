/*
 * Static helpers that choose what a PBX call button shows and which audio device a call should
 * use. The display-number methods share one fallback chain: the contact name, unless it is empty
 * or contains "unknown" in any letter case, then the connected number under the same test, else
 * the dialed number. The instance helper joins call instance ids into one "x"-prefixed label.
 * Every method works only on its arguments and keeps no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MineTra.Contracts;
using DalbeDex.Common.Components.CallManager;
using DalbeDex.Common.Models;
using DrameNix.Common.Pbx.Models;

namespace QuabeVia.Components.Pbx
{
    public class C2CExtensions
    {
        /// <summary>
        /// When privacy is on and the appearance is not the caller's own, "Private" is returned
        /// before any call data is read. With no call model it falls back to the extension number,
        /// then to an empty string.
        /// </summary>
        public static string LineAppearanceDisplayNumber(ICallModel callModel, IPbxExtensionViewModel extension, bool isPrivacyOn, bool isOwnAppearance)
        {
            if (callModel != null)
            {
                if (isPrivacyOn && !isOwnAppearance)
                {
                    return "Private";
                }
                else
                {
                    // Lowercasing first makes the test case-insensitive, so "UNKNOWN" and "Unknown
                    // Caller" are both skipped.
                    if (!string.IsNullOrEmpty(callModel.ContactName) && !callModel.ContactName.ToLowerInvariant().Contains("unknown"))
                    {
                        return callModel.ContactName;
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(callModel.ConnectedNumber) || callModel.ConnectedNumber.ToLowerInvariant().Contains("unknown"))
                        {
                            // The dialed number is returned as it is, even when it is null or
                            // empty.
                            return callModel.DialedNumber;
                        }
                        else
                        {
                            return callModel.ConnectedNumber;
                        }
                    }
                }
            }
            if (extension != null)
            {
                // This can be null when the extension view model has no Extension or no number.
                return extension?.Extension?.Number;
            }
            return "";
        }
        /// <summary>
        /// Uses the same chain as LineAppearanceDisplayNumber but has no privacy check, and it
        /// tries the contact's preferred number before the extension number. Example: ContactName
        /// "unknown", ConnectedNumber "", DialedNumber "555" gives "555".
        /// </summary>
        public static string CallModelDisplayNumber(ICallModel callModel, ContactInfo contact, IPbxExtensionViewModel extension)
        {
            if (callModel != null)
            {
                if (!string.IsNullOrEmpty(callModel.ContactName) && !callModel.ContactName.ToLowerInvariant().Contains("unknown"))
                {
                    return callModel.ContactName;
                }
                else
                {
                    if (string.IsNullOrEmpty(callModel.ConnectedNumber) || callModel.ConnectedNumber.ToLowerInvariant().Contains("unknown"))
                    {
                        return callModel.DialedNumber;
                    }
                    else
                    {
                        return callModel.ConnectedNumber;
                    }
                }
            }

            if (contact != null)
            {
                return contact.PreferredNumber;
            }

            if (extension != null)
            {
                return extension?.Extension?.Number;
            }

            return "";
        }
        /// <summary>
        /// Extended SIP instances win over the single instance. Ids "3", "", "1" give "x1,3". Ids
        /// are ordered as strings, so "2" and "10" give "x10,2".
        /// </summary>
        public static string InstanceConverter(IEnumerable<ExtendedSipInstance> extendedSipInstances, string instance, string nonCiscoInstance = null)
        {
            // The non-Cisco instance is used only when instance is null or empty.
            var sourceInstance = string.IsNullOrEmpty(instance) ? nonCiscoInstance : instance;
            sourceInstance = sourceInstance ?? string.Empty;
            if (extendedSipInstances != null)
            {
                var prioritizedInstances = extendedSipInstances
                    .Where(e => !string.IsNullOrEmpty(e.CallInstanceId))
                    .Select(e => e.CallInstanceId)
                    .ToList();
                if (prioritizedInstances.Any())
                {
                    var instanceString = string.Join(",", prioritizedInstances.OrderBy(s => s));
                    return "x" + instanceString;
                }
            }

            // This is reached only when no extended instance has a non-empty id.
            if (!string.IsNullOrEmpty(sourceInstance))
            {
                return "x" + sourceInstance;
            }

            return string.Empty;
        }
        public static string LineAppearanceButtonLabel(string buttonLabel, string displayName)
        {
            if (!string.IsNullOrEmpty(buttonLabel))
            {
                return buttonLabel;
            }
            return displayName;
        }

        /// <summary>
        /// A conference never shows a number, whatever the two numbers hold.
        /// </summary>
        public static string CallWellDisplayNumber(string connectedNumber, string dialedNumber, bool isConference)
        {
            if (isConference)
            {
                return string.Empty;
            }

            if (string.IsNullOrEmpty(connectedNumber) || connectedNumber.ToLowerInvariant().Contains("unknown"))
            {
                return dialedNumber;
            }
            return connectedNumber;
        }

        /// <summary>
        /// Only a connected-active call with shouldRememberDevice false gets the default target.
        /// Every other state, and remembering, keeps the used target.
        /// </summary>
        public static AudioDeviceTarget ToPbxDeviceTarget(bool shouldRememberDevice, CallUiStates callState, AudioDeviceTarget defaultDeviceTarget, AudioDeviceTarget usedDeviceTarget)
        {
            if (callState == CallUiStates.ConnectedActive)
            {
                if (!shouldRememberDevice)
                {
                    return defaultDeviceTarget;
                }
                else
                {
                    return usedDeviceTarget;
                }
            }

            return usedDeviceTarget;

        }
    }
}
