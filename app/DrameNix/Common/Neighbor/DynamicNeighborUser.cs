/*
 * Holds a neighbor user for autocomplete lists, with the JSON key "fullname" mapped onto Name and
 * group memberships kept as a set of names.
 */
namespace DrameNix.Common.Neighbor
{
    using System.Collections.Generic;

    using Newtonsoft.Json;

    using Prism.Mvvm;

    using DrameNix.Contracts;

    public class DynamicNeighborUser : BindableBase, IAutoCompletable, IMultiAutoCompletable
    {
        public string UserName { get; set; }

        public int NeighborId { get; set; }

        public string[] MultiSearch { get; }

        [JsonProperty("fullname")]
        public string Name { get; set;  }

        public HashSet<string> GroupNames { get; set;  }

        public bool IsSelectable { get; set; }

        public bool IsVisible => true;

        /// <summary>
        /// The set is joined with ", ", for example {"A","B"} gives "A, B". GroupNames must be
        /// assigned before this is read, because string.Join throws on a null collection.
        /// </summary>
        public string GroupNamesAsString => string.Join(", ", GroupNames);
    }
}
