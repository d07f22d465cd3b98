// Stands in for the dynamic group intercom button contract: the members its callers (DynamicGroupCallMember, DynamicIntercomService) use; DynamicGroupIntercomViewModel implements it.
using System.Collections.ObjectModel;

namespace C9CallTypes.Intercom.Contracts
{
    public interface IDynamicGroupIntercomViewModel : IIntercomViewModel
    {
        int ConnectionTimeOutInSeconds { get; }

        ObservableCollection<DynamicGroupCallMember> Members { get; }
    }
}
