// Stands in for the composite call well contract: the members CompositeCallWellItem implements that the CloudHub call well reads.
using System.Collections.ObjectModel;
using DrameNix.Common.CallWell;
using DrameNix.Common.DialPadState.CallConnections;

namespace C9CallTypes.Composite.Contracts
{
    public interface ICompositeCallWellItem : ICallWellItem
    {
        ObservableCollection<IConnection> CallWellDisplayItems { get; }

        IConnection SelectedItem { get; }

        int DisplayNumber { get; }

        bool HasPrevious { get; }

        bool HasNext { get; }

        void UpdateSelectedItem(bool next);
    }
}
