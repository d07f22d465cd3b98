/*
 * Wraps a dial pad item as a selectable broadcast group member. It raises change notification on
 * IsSelected and logs a KPI entry when a temporary member is toggled.
 */
using DrameNix.Common.Components.Logging;
using DrameNix.Contracts;
using Prism.Mvvm;
using C9Logging.Contracts;

namespace DrameNix.Common.DialPadState
{
    public class BroadcastGroupMember : BindableBase
    {
        private static readonly ILogService _logService = LogService.Instance;
        private bool _isSelected;

        public IDialPadItem Item { get; }

        public bool Temp { get; }

        public BroadcastGroupMember(IDialPadItem item, bool temp = false)
        {
            Item = item;
            Temp = temp;
            // Temp must be set first. Setting IsSelected to true changes it from false, so a
            // temporary member logs an enabled entry at construction.
            IsSelected = true;
        }

        public string C9ref => Item.C9RefNum;

        public string Name => Item.ButtonLabel;

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (SetProperty(ref _isSelected, value))
                {
                    if (Temp)
                    {
                        _logService.Kpi($"Box-On button {C9ref} is {(value? "enabled" :"disabled")} from the Group Broadcast context menu");
                    }
                }
            }
        }
    }
}
