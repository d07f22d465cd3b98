/*
 * Wraps a dial-pad item as a broadcast group member with a bindable selection, and logs a KPI
 * entry only for temporary members whose selection actually changes.
 */
using C9CallTypes.Group.Contracts;
using C9Logging.Contracts;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.DialPadState;
using Prism.Mvvm;

namespace C9CallTypes.Group
{
    public class BroadcastGroupMember : BindableBase, IBroadcastGroupMember
    {
        public IDialPadItem Item { get; }

        public bool Temp { get; }

        private bool _isSelected;

        private static readonly ILogService _logService = LogService.Instance;

        public BroadcastGroupMember(IDialPadItem item, bool temp = false)
        {
            Item = item;
            Temp = temp;
            // Temp is assigned first, so a temporary member logs an enabled KPI entry during
            // construction, because the selection goes from false to true.
            IsSelected = true;
        }
        
        public string C9ref => Item.C9RefNum;
        
        public string Name => Item.ButtonLabel;

        public bool IsSelected
        {
            get { return _isSelected; }

            set
            {
                // SetProperty returns false for an unchanged value, so repeated sets neither
                // notify nor log.
                if (SetProperty(ref _isSelected, value) && Temp)
                {
                    _logService.Kpi($"Box-On button {C9ref} is {(value ? "enabled" : "disabled")} from the Group Broadcast context menu");
                }
            }
        }
    }
}
