// Stands in for the broadcast group store contract: the members GroupStore implements that its callers use.
using System.Collections.Generic;

namespace C9CallTypes.Group.Contracts
{
    public interface IGroupStore
    {
        IList<IGroupDialPadItem> Groups { get; }

        void SetupBroadcastGroups();

        void Clear();
    }
}
