/*
 * Wraps a pagination item so it can be listed, selected and searched. It carries a display name,
 * page number, modification status, selection and visibility flags and line appearance pages, and
 * supplies search terms for multi-field autocomplete. The name is computed once in the
 * constructor, so later label changes on the wrapped item are not reflected.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.Controls.AutoComplete;
using C9CallTypes.Pbx.Contracts;
using C9CallTypes.Pbx.Utility;
using Prism.Mvvm;

namespace QuabeVia.Components.Community.Pagination.Adapters
{
    [DataContract]
	public class PaginationItemAdapter : BindableBase, IPaginationItemAdapter, IMultiAutoCompletable
	{
		private IPaginationItem _paginationItem;
		private int _pageNumber;
		private bool _isSelected;
		private PaginationItemModificationStatus _status;

		private string _name;
		public PaginationItemModificationStatus Status
		{
			get
			{
				return _status;
			}
			set
			{
				// Only a change to Added resets PageNumber. Because the constructor sets Status
				// after PageNumber, an item created as Added ends on page 0 regardless of the page
				// passed, provided the status value changes.
				if (SetProperty(ref _status, value) && (_status == PaginationItemModificationStatus.Added))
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
        /// Items start visible and selectable.
        /// </summary>
        private bool _isVisible = true;

		private List<int> _appearancePageNumbers;

	    private bool _isSelectable = true;

		public List<int> LineAppearancePages
		{
			get { return _appearancePageNumbers; }
			set { SetProperty(ref _appearancePageNumbers, value); }
		}

       	public PaginationItemAdapter(IPaginationItem paginationItem, int pageNumber, PaginationItemModificationStatus status)
        {
            // PaginationItem must be assigned first because GetButtonLabel reads it.
            PaginationItem = paginationItem;
            Name = GetButtonLabel();
            LineAppearancePages = new List<int>();
            PageNumber = pageNumber;
            Status = status;
        }

		private string GetButtonLabel()
		{
			// Extension appearances get a line-appearance label built from the extension's display
			// name; every other item uses its own ButtonLabel.
			var extension = PaginationItem.Item as IPbxExtensionAppearanceViewModel;

			if (extension != null)
			{
				return extension.ButtonLabel.LineAppearanceButtonLabel(extension.ExtensionViewModel.Extension.DisplayName);
			}

			return PaginationItem.Item.ButtonLabel;
		}

		public string[] MultiSearch
		{
			get
			{
				// Extensions are searchable by display name and number, and speed dials by label
				// and the contact's preferred number (null when there is no contact); other items
				// return null.
				var item = PaginationItem.Item;

				if (item is IPbxExtensionAppearanceViewModel extension)
				{
					return new[] { extension.ExtensionViewModel.Extension.DisplayName, extension.ExtensionViewModel.Extension.Number };
				}
							
				if (item is IPbxSpeedDialViewModel speedDial)
				{
					return new[] { speedDial.ButtonLabel, speedDial.Contact?.PreferredNumber };
				}
				return null;
			}
		}

		public string GetId()
		{
			return PaginationItem.Id;
		}
	}
}
