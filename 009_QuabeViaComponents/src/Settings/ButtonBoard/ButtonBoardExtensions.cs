/*
 * Static extension helpers that look up broadcast groups to read or change a group's label,
 * latching flag and per-button C9 reference, and that turn a board button into a
 * ButtonConfiguration and back into a label string. Lookups by reference string or numeric id take
 * the first matching group. Getters fall back to the group reference, an empty string or false
 * when nothing matches. ToConfig asks ToCategory for the category, then stores the call button key
 * in one field chosen by the call button type. ToButtonLabel reads that same field back, chosen by
 * the category.
 */
using System.Linq;
using DrariRia.Dto;
using QuabeVia.Components.Settings.ButtonBoard.CallButtons;

namespace QuabeVia.Components.Settings.ButtonBoard
{
    public static class ButtonBoardExtensions
    {
        public static string ToGroupLabel(this BroadcastGroups groups, string groupRef)
        {
            // When groups is null or no group matches, the reference itself comes back, so "G5"
            // with no matching group gives "G5".
            return groups?.Groups?.FirstOrDefault(group => group.GroupRef == groupRef)?.Label ?? groupRef;
        }

        public static string ToGroupRef(this string groupId)
        {
            // A null id gives "G", since string concatenation treats null as empty; id "5" gives
            // "G5".
            return "G" + groupId;
        }

        public static void SetButtonC9Ref(this BroadcastGroups groups, int groupId, int buttonZeroBasedIndex, string c9Ref)
        {
            var group = (groups?.Groups).FirstOrDefault(g => g.Id == groupId);
            // An index at or past Buttons.Count is ignored, so an unknown group or an out-of-range
            // button changes nothing.
            if (group != null && group.Buttons.Count > buttonZeroBasedIndex)
                group.Buttons[buttonZeroBasedIndex].C9RefNum = c9Ref;
        }

        public static string GetButtonC9Ref(this BroadcastGroups groups, string groupRef, int buttonZeroBasedIndex)
        {
            // Stays empty when the group is missing or the index is too large; for example, three
            // buttons and index 3 return an empty string.
            var cRef = string.Empty;
            var group = (groups?.Groups).FirstOrDefault(g => g.GroupRef == groupRef);
            if (group != null && group.Buttons.Count > buttonZeroBasedIndex)
                cRef = group.Buttons[buttonZeroBasedIndex].C9RefNum;

            return cRef;
        }
        public static void SetGroupName(this BroadcastGroups gbtn, int groupId, string name)
        {
            var group = gbtn.Groups.FirstOrDefault(g => g.Id == groupId);
            // An unknown id leaves every label unchanged.
            if (group != null)
                group.Label = name;
        }

        public static string GetGroupName(this BroadcastGroups gbtn, string groupRef)
        {
            var label = (gbtn?.Groups).FirstOrDefault(group => group.GroupRef == groupRef)?.Label;

            // A matching group whose Label is null also falls back to the reference.
            return label ?? groupRef;
        }

        public static bool GetGroupLatching(this BroadcastGroups gbtn, string groupRef)
        {
            var isLatching = (gbtn?.Groups).FirstOrDefault(group => group.GroupRef == groupRef)?.IsLatching;

            // A missing group counts as not latching.
            return isLatching ?? false;
        }

        public static ButtonConfiguration ToConfig(this BoardButton button)
        {
            // ButtonPage is the page number times 24, so page 2 gives 48. ButtonLabel starts as
            // the call button's name and may be replaced below.
            var config = new ButtonConfiguration
                             {
                                 ButtonLabel = button.SelectedCallButton.Name,
                                 Latched = button.LatchOn,
                                 Pinned = button.Pinned,
                                 ButtonNumber = (uint)button.Number,
                                 ButtonPage = (uint)(button.PageNumber * 24),
                                 ButtonType = new ButtonType { CategoryType = ToCategory(button.SelectedCallButton) }
                             };

            // Each button type keeps its Key in a different field: connection id, label, group
            // reference, contact id or extension. ToButtonLabel depends on this mapping to read
            // the key back.
            switch (button.SelectedCallButton.CallButtonType)
            {
                case CallButtonTypes.ShoutDown:
                case CallButtonTypes.RingDown:
                case CallButtonTypes.Intercom:
                case CallButtonTypes.Hoot:
                    config.ConnectionId = button.SelectedCallButton.Key;
                    break;
                case CallButtonTypes.GoToPage:
                    config.ButtonLabel = button.SelectedCallButton.Key;
                    break;
                case CallButtonTypes.Group:
                case CallButtonTypes.Function:
                    config.GroupRef = button.SelectedCallButton.Key;
                    break;
                case CallButtonTypes.Extension:
                case CallButtonTypes.SpeedDial:
                    // Contact and CDT speed dial keys are parsed as Int64 contact ids, so a
                    // non-numeric key makes Convert throw. The two extension kinds wrap the key in
                    // an Extension. Any other implementation leaves both fields unset.
                    if (button.SelectedCallButton is ContactCallButton)
                        config.ContactId = System.Convert.ToInt64(button.SelectedCallButton.Key);
                    else if (button.SelectedCallButton is ExtensionCallButton)
                        config.Extension = new Extension { Id = button.SelectedCallButton.Key };
                    else if (button.SelectedCallButton is CdtSpeedDialCallButton)
                        config.ContactId = System.Convert.ToInt64(button.SelectedCallButton.Key);
                    else if (button.SelectedCallButton is CdtExtensionCallButton)
                        config.Extension = new Extension { Id = button.SelectedCallButton.Key };
                    break;
                default:
                    // Any type not listed above stops the conversion with an exception.
                    throw new System.NotImplementedException("Category switch case missed and should be handled");
            }

            return config;
        }

        private static CategoryType ToCategory(this ICallButton callButton)
        {
            switch (callButton.CallButtonType)
            {
                case CallButtonTypes.ShoutDown:
                    return CategoryType.ShoutDown;

                case CallButtonTypes.RingDown:
                    return CategoryType.RingDown;

                case CallButtonTypes.Intercom:
                    return CategoryType.Intercom;

                case CallButtonTypes.Hoot:
                    return CategoryType.Hoot;

                case CallButtonTypes.Extension:
                case CallButtonTypes.SpeedDial:
                    // Extension and SpeedDial share this rule: CDT speed dial and CDT extension
                    // buttons become CdtSpeedDial, and all other buttons become Extension.
                    return callButton is CdtSpeedDialCallButton || callButton is CdtExtensionCallButton ? CategoryType.CdtSpeedDial : CategoryType.Extension;

                case CallButtonTypes.Function:
                    return CategoryType.Function;

                case CallButtonTypes.GoToPage:
                    return CategoryType.GoToPage;

                case CallButtonTypes.Group:
                    return CategoryType.Group;

                default:
                    throw new System.NotImplementedException();
            }
        }

        public static string ToButtonLabel(this ButtonConfiguration config)
        {
            switch (config.ButtonType.CategoryType)
            {
                case CategoryType.ShoutDown:
                case CategoryType.RingDown:
                // ToCategory never produces dtMF_Tones, but a configuration that arrives with it
                // still yields its ConnectionId.
                case CategoryType.dtMF_Tones:
                case CategoryType.Intercom:
                case CategoryType.Hoot:
                    return config.ConnectionId;

                case CategoryType.Group:
                case CategoryType.Function:
                    return config.GroupRef;

                case CategoryType.GoToPage:
                    return config.ButtonLabel;

                case CategoryType.Extension:
                case CategoryType.CdtSpeedDial:

                    // A contact id wins over an extension, so ContactId 42 gives "42". With
                    // neither set, the result is null.
                    if (config.ContactId.HasValue)
                        return config.ContactId.Value.ToString();
                    return config.Extension?.Id;

                default:
                    throw new System.NotImplementedException();
            }
        }
    }
}
