/*
 * Bindable firm node beneath a community, holding its groups, with IsNew and IsFiltered flags that
 * raise change notifications.
 */
#region using

using DrameNix.Common.Models.Groups;
using System;
using System.Collections.ObjectModel;
using DrameNix.Common.Wpf.Command;
using Prism.Mvvm;
using Prism.Commands;

#endregion

namespace QuabeVia.Components.Community.ConnectionInvite
{
    public class FirmViewModel : BindableBase
    {
        private bool _isNew;
        private bool _isFiltered;
        public int Id { get; set; }
        public string Name { get; set; }
        public DateTime CreatedOn { get; set; }
        public bool IsNew
        {
            get => _isNew;
            set => SetProperty(ref _isNew, value);
        }

        public bool IsFiltered
        {
            get => _isFiltered;
            set => SetProperty(ref _isFiltered, value);
        }

        /// <summary>
        /// Always reads as collapsed and discards assignments, so a bound expander cannot change
        /// this firm's expansion state.
        /// </summary>
        public bool IsExpanded { get => false; set { } }


        public ObservableCollection<GroupViewModel> Groups { get; set; }
    }
}
