/*
 * Reads and writes broadcast group labels, latching and per-button refs, finding a group by
 * numeric id or by ref string and taking the first match. When no group matches, or when the
 * BroadcastGroups passed in is null, the getters fall back: the ref itself for labels, an empty
 * string for button refs, false for latching. When no group matches, the setters change nothing.
 */
using DrariRia.Dto;
using System.Linq;

namespace C9CallTypes.Group.Utility
{
    public static class GroupBroadcastExtensions
    {
       
        public static string ToGroupLabel(this BroadcastGroups groups, string groupRef)
        {
            var group = groups?.Groups.FirstOrDefault(group => group.GroupRef == groupRef);
            if (group == null)
                return groupRef;

            return group.Label;
        }

        /// <summary>
        /// Prefixes the id, so "5" gives "G5"; GroupStore builds its refs this way.
        /// </summary>
        public static string ToGroupRef(this string groupId)
        {
            return "G" + groupId;
        }


        public static void SetButtonC9Ref(this BroadcastGroups groups, int groupId, int buttonZeroBasedIndex, string c9Ref)
        {
            var group = groups?.Groups.FirstOrDefault(group => group.Id == groupId);

            // An index at or past the button count is ignored, e.g. index 4 with four buttons
            // leaves everything unchanged.
            if (group != null && group.Buttons.Count > buttonZeroBasedIndex)
            {
                //We can update the actual value of the button
                group.Buttons[buttonZeroBasedIndex].C9RefNum = c9Ref;
            }
        }

        public static string GetButtonC9Ref(this BroadcastGroups groups, string groupRef, int buttonZeroBasedIndex)
        {
            var toReturn = string.Empty;
            var group = groups?.Groups.FirstOrDefault(group => group.GroupRef == groupRef);

            // With no match or too few buttons, the empty string set above is returned.
            if (group != null && group.Buttons.Count > buttonZeroBasedIndex)
            {
                toReturn = group.Buttons[buttonZeroBasedIndex].C9RefNum;
            }

            return toReturn;
        }

        //Set the name of the group

        public static void SetGroupName(this BroadcastGroups gbtn, int groupId, string name)
        {
            var _group = gbtn.Groups.FirstOrDefault(group => group.Id == groupId);

            if (_group != null)
            {
                _group.Label = name;
            }
        }

        /// <summary>
        /// Gives the same result as ToGroupLabel for the same arguments.
        /// </summary>
        public static string GetGroupName(this BroadcastGroups gbtn, string groupRef)
        {
            var group = gbtn?.Groups.FirstOrDefault(group => group.GroupRef == groupRef);
            if (group == null)
                return groupRef;

            return group.Label;
        }

        public static bool GetGroupLatching(this BroadcastGroups gbtn, string groupRef)
        {
            var group = gbtn?.Groups.FirstOrDefault(group => group.GroupRef == groupRef);
            if (group == null)
                return false; 

            return group.IsLatching;
        }

    }
}
