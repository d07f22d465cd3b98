/*
 * Builds the description of a group broadcast fixture through chained calls. Each builder method
 * hands a small change to SetParameter and returns the profile it gets back, so calls can be
 * strung together. Duplicate sets this class's fields on top of what the base copy produces.
 * ToItem turns an item id into an item of type GroupPtt. The extension methods supply such ids,
 * and the matching button labels, for group numbers 1 to 8.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C9Automation.BackEndApis.ManagementApi;
using C9Automation.BackEndApis.ManagementApi.Domain;
using C9Automation.Tools;
using DrariRia.Dto;
using Item = DrariRia.Dto.Item;
using ItemType = DrariRia.Dto.ItemType;

namespace C9Automation.TestFixtures
{
    public class TraderGroupBroadcastProfile : TestFixtureProfileOnPage<TraderGroupBroadcast, TraderGroupBroadcastProfile>
    {
        internal TraderUser User { get; set; }
        internal List<TraderShoutDowns> ShoutDowns { get; private set; } = new List<TraderShoutDowns>();
        internal int? GroupNumber { get; set; }
        internal string ButtonLabel { get; set; }

        public override TestFixtureProfile<TraderGroupBroadcast, TraderGroupBroadcastProfile> Duplicate()
        {
            // The base copy is cast back to this type, and this class's own fields are then set on
            // it.
            var duplicate = (TraderGroupBroadcastProfile) base.Duplicate();
            duplicate.User = this.User;
            duplicate.ButtonLabel = this.ButtonLabel?.Duplicate();
            // Appends this profile's shoutdowns to whatever list the duplicate already holds; the
            // elements themselves are shared, not copied.
            duplicate.ShoutDowns.AddRange(this.ShoutDowns);
            return duplicate;
        }

        public TraderGroupBroadcastProfile UsingGroupNumber(int groupNumber)
        {
            return SetParameter(profile => { profile.GroupNumber = groupNumber; });
        }

        public TraderGroupBroadcastProfile WithButtonLabel(string buttonLabel)
        {
            return SetParameter(profile => { profile.ButtonLabel = buttonLabel; });
        }

        public TraderGroupBroadcastProfile WithShoutDowns(params TraderShoutDowns[] shoutDowns)
        {
            // Replaces the list with a new one built from the arguments, unlike
            // AlsoWithShoutDowns, which appends to the current list.
            return SetParameter(profile => { profile.ShoutDowns = shoutDowns.ToList(); });
        }

        public TraderGroupBroadcastProfile AlsoWithShoutDowns(params TraderShoutDowns[] shoutDowns)
        {
            return SetParameter(profile => { profile.ShoutDowns.AddRange(shoutDowns); });
        }

        internal override Item ToItem(string itemId)
        {
            return new Item {Type = ItemType.GroupPtt, ItemId = itemId};
        }
    }


    public static class TraderGroupBroadcastsExtensions
    {
        /// <summary>
        /// Maps group numbers 1 to 8 to item ids, e.g. 3 gives "G3"; any other number, such as 0 or
        /// 9, throws.
        /// </summary>
        public static string ToItemId(this int groupNumber)
        {
            switch (groupNumber)
            {
                case 1: return "G1";
                case 2: return "G2";
                case 3: return "G3";
                case 4: return "G4";
                case 5: return "G5";
                case 6: return "G6";
                case 7: return "G7";
                case 8: return "G8";
                default: throw new Exception($"Group broadcast {groupNumber} is not supported");
            }
        }

        /// <summary>
        /// Covers the same range as ToItemId but gives the display label instead: 3 gives "Group
        /// 3", and numbers outside 1 to 8 throw.
        /// </summary>
        public static string ToButtonLabel(this int groupNumber)
        {
            switch (groupNumber)
            {
                case 1: return "Group 1";
                case 2: return "Group 2";
                case 3: return "Group 3";
                case 4: return "Group 4";
                case 5: return "Group 5";
                case 6: return "Group 6";
                case 7: return "Group 7";
                case 8: return "Group 8";
                default: throw new Exception($"Group broadcast {groupNumber} is not supported");
            }
        }
    }
}
