/*
 * Bindable node for a community in the invitation tree, holding its firms. Expansion state and
 * whether any firms were found raise change notifications, while Id, Name and Firms notify nothing
 * when replaced.
 */
#region using

using DrameNix.Common.Models.Groups;
using System.Collections.ObjectModel;
using Prism.Mvvm;

#endregion



namespace QuabeVia.Components.Community.ConnectionInvite
{
    public class FirmCommunityViewModel:BindableBase
    {
        private bool _isExpanded;
        private bool _firmsFound;
        
        public int Id { get; set; }
        public string Name { get; set; }
        public bool IsExpanded
        {
            get => _isExpanded;
            set => SetProperty(ref _isExpanded, value);
        }

        public ObservableCollection<FirmViewModel> Firms { get; set; }

        public bool FirmsFound
        {
            get => _firmsFound;
            set => SetProperty(ref _firmsFound, value);
        }
    }
}
