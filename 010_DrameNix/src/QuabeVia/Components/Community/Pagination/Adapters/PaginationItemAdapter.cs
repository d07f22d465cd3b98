/*
 * Wraps one pagination item as a bindable entry for the pagination view. It tracks the item's
 * page, selection, visibility and modification status. The constructor builds the display label
 * from the wrapped item, so the item has to be assigned before anything else. Setting the status
 * to Deleted forces the page number to 0. MultiSearch supplies the strings a search filter can
 * match against, chosen by the kind of item wrapped.
 */
using C9CallTypes.Pbx.Contracts;
using C9CallTypes.Pbx.Utility;
using DrameNix.Common.DialPadState;
using DrameNix.Contracts.Pagination;
using QuabeVia.Components.ExtensionAppearances;
using Prism.Mvvm;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace QuabeVia.Components.Community.Pagination.Adapters
{
    /// <summary>
    /// Of the members below, only PaginationItem is a DataMember, so data-contract serialization
    /// carries just the wrapped item.
    /// </summary>
    [DataContract]
    public class PaginationItemAdapter : BindableBase, IPaginationItemAdapter
    {
        private bool _isVisible = true;
        private bool _isSelectable = true;
        private IPaginationItem _paginationItem;
        private int _pageNumber;
        private bool _isSelected;
        private PaginationItemModificationStatus _status;
        private string _name;
        private List<int> _appearancePageNumbers;

        public PaginationItemAdapter(IPaginationItem paginationItem, int pageNumber, PaginationItemModificationStatus status)
        {
            // This must come first, because GetButtonLabel reads PaginationItem.Item.
            PaginationItem = paginationItem;
            Name = GetButtonLabel();
            LineAppearancePages = new List<int>();
            // Status is assigned after PageNumber. If a Deleted status differs from the field's
            // default value, its setter then replaces the page number passed in with 0.
            PageNumber = pageNumber;
            Status = status;
        }

        private string GetButtonLabel()
        {
            // Extension appearances build their label with LineAppearanceButtonLabel from the
            // extension's display name. Every other item uses its own ButtonLabel.
            return (PaginationItem.Item is IPbxExtensionAppearanceViewModel appearance)
                ? appearance.ButtonLabel.LineAppearanceButtonLabel(appearance.ExtensionViewModel.Extension.DisplayName)
                : PaginationItem.Item.ButtonLabel;
        }

        public PaginationItemModificationStatus Status
        {
            get { return _status; }
            set
            {
                // SetProperty returns true only when the value actually changes, so the page reset
                // runs once, on the change to Deleted. Page 0 leaves a deleted item on no page.
                if (SetProperty(ref _status, value) && _status == PaginationItemModificationStatus.Deleted)
                {
                    PageNumber = 0;
                }
            }
        }

        [DataMember]
        public IPaginationItem PaginationItem
        {
            get { return _paginationItem; }
            set { SetProperty(ref _paginationItem, value); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        public int PageNumber
        {
            get { return _pageNumber; }
            set { SetProperty(ref _pageNumber, value); }
        }

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        public bool IsSelectable
        {
            get { return _isSelectable; }
            set { SetProperty(ref _isSelectable, value); }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set { SetProperty(ref _isVisible, value); }
        }

        /// <summary>
        /// The constructor starts this as an empty list. Replacing the list raises a change
        /// notification, but adding to it does not.
        /// </summary>
        public List<int> LineAppearancePages
        {
            get { return _appearancePageNumbers; }
            set { SetProperty(ref _appearancePageNumbers, value); }
        }

        /// <summary>
        /// Extension appearances yield their display name and number. Speed dials yield their label
        /// and the contact's preferred number, which is null when there is no contact. Any other
        /// item type yields null.
        /// </summary>
        public string[] MultiSearch
        {
            get
            {
                switch (PaginationItem.Item)
                {
                    case IPbxExtensionAppearanceViewModel extensionAppearanceViewModel:
                        return new[] { extensionAppearanceViewModel.ExtensionViewModel.Extension.DisplayName, extensionAppearanceViewModel.ExtensionViewModel.Extension.Number };
                    case IPbxSpeedDialViewModel speedDialViewModel:
                        return new[] { speedDialViewModel.ButtonLabel, speedDialViewModel.Contact?.PreferredNumber };
                }

                return null;
            }
        }

        /// <summary>
        /// Returns the Id of the wrapped item.
        /// </summary>
        public string GetId()
        {
            return PaginationItem.Id;
        }
    }
}
