/*
 * Base view model for one slot in a pagination layout, holding a dial pad item plus bindable
 * selection and drop state that raise change notifications through Prism's SetProperty. It acts as
 * both drag source and drop target for GongSolutions drag and drop. Drag start, drag over, drop
 * and cancel are forwarded to the shared layout edit service, passing the slot itself where the
 * service takes it.
 */
using GongSolutions.Wpf.DragDrop;
using Prism.Mvvm;
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.DialPadState;
using System;
using System.Runtime.Serialization;

namespace QuabeVia.Components.Pagination
{
  [DataContract]
  public abstract class PaginationItemBase : BindableBase, IDragDropPaginationItem
  {
    private readonly IPaginationLayoutEditService _paginationLayoutEditService;

    private bool _isSelectedForDrag;
    private IDialPadItem _item;
    private DropMethods _dropMethods;
    private SelectedDropMethod _selectedDropMethod;

    public abstract bool IsBlank { get; }

    protected PaginationItemBase(IDialPadItem item, IPaginationLayoutEditService paginationLayoutEditService)
    {
      _item = item;
      _paginationLayoutEditService = paginationLayoutEditService;
    }

    private bool _showCdtAppearanceSelection;
    public bool ShowCdtAppearanceSelection
    {
      get { return _showCdtAppearanceSelection; }
      set { SetProperty(ref _showCdtAppearanceSelection, value); }
    }
    public bool IsSelectedForDrag
    {
      get { return _isSelectedForDrag; }
      // The service is told to update the delete selection only when the value actually changes,
      // since SetProperty returns false for an equal value.
      set { if (SetProperty(ref _isSelectedForDrag, value)) { _paginationLayoutEditService.UpdateDeleteSelection(); } }
    }

    public DropMethods DropMethods
    {
        get { return _dropMethods; } 
        set { SetProperty(ref _dropMethods, value); }
    }

    public SelectedDropMethod SelectedDropMethod
    {
        get { return _selectedDropMethod; } 
        set { SetProperty(ref _selectedDropMethod, value); }
    }

    /// <summary>
    /// Virtual so a derived slot type can report itself as float; the base always reports false.
    /// </summary>
    public virtual bool IsFloat { get { return false; } }

    [DataMember]
    public string Id { get { return ((IIdSpecific)Item)?.C9RefNum ?? string.Empty; } }

    public virtual IDialPadItem Item {
      get { return _item; } 
      set { SetProperty(ref _item, value); }
    }

    /// <summary>
    /// Hard cast: here and in IsSelectable, Item must implement ISearchResult, or the cast throws.
    /// </summary>
    public int SortPriority { get { return ((ISearchResult)Item).SortPriority; } }

    public string ResultHeader => Item.ButtonLabel;

    public bool IsSelectable => ((ISearchResult)Item).IsSelectable;

    public void StartDrag(IDragInfo dragInfo)
    {
      _paginationLayoutEditService.StartDrag(dragInfo, this);
    }

    public bool CanStartDrag(IDragInfo dragInfo)
    {
      return true;
    }

    public void Dropped(IDropInfo dropInfo)
    {

    }

    public void DragCancelled()
    {
      _paginationLayoutEditService.DragCancelled();
    }

    /// <summary>
    /// Returning true tells the drag and drop library that every exception during a drag was
    /// handled.
    /// </summary>
    public bool TryCatchOccurredException(Exception exception)
    {
      return true;
    }

    public void DragOver(IDropInfo dropInfo)
    {
      _paginationLayoutEditService.DragOver(dropInfo, this);
    }

    /// <summary>
    /// Ignores dropInfo and lets the service finish the drop with no arguments.
    /// </summary>
    public void Drop(IDropInfo dropInfo)
    {
      _paginationLayoutEditService.Drop();
    }
  }
}
