// Stands in for the dynamic group intercom button contract: the members its callers (DynamicGroupCallMember, DynamicIntercomService) use.
using System.Collections.ObjectModel;

namespace C9CallTypes.Intercom.Contracts
{
    public interface IDynamicGroupIntercomViewModel : IIntercomViewModel
    {
        int ConnectionTimeOutInSeconds { get; }

        ObservableCollection<IDynamicGroupCallMember> Members { get; }
    }
}
