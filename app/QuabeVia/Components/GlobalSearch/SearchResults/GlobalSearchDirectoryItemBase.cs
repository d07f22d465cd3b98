/*
 * Base class for directory-backed search results. It holds the display fields that subclasses fill
 * in and two commands that are wired once in the constructor. The action command calls the
 * subclass's ExecuteAction. The view command opens the item in the directory service using the
 * StlxId taken from the underlying item at construction.
 */
namespace QuabeVia.Components.GlobalSearch.SearchResults
{
  using System.Collections.Generic;
  using System.Windows.Input;

  using DrameNix.Common.Components.Gateway;
  using DrameNix.Common.Components.GlobalSearch;
  using DrameNix.Common.EnhancedDirectory;
  using DrameNix.Common.Models.Groups;
  using Prism.Commands;


  public abstract class GlobalSearchDirectoryItemBase<T> : GlobalSearchItemBase<T>, IGlobalSearchCommunityItem
    where T : IDirectoryItem
  {
    private readonly IDirectoryService _directoryService;
    /// <summary>
    /// Captured once, so ViewInDirectory uses the id the item had when the result was built.
    /// </summary>
    private readonly string _stlxId;

    protected abstract void ExecuteAction();

    public string Id { get; protected set; }
    public string ViewOnDirectoryText { get; protected set; } = "View";
    public LoginInfo UserInfo { get; protected set; }
    public List<Group> SelfGroups { get; protected set; }
    public string FirmName { get; protected set; }
    public string FirmId { get; protected set; }
    public string Location { get; protected set; }
    public string Initials { get; protected set; }
    public bool IsInternal { get; protected set; }
    public string Footer { get; protected set; }
    public string ActionText { get; protected set; }
    public ICommand ViewInDirectoryCommand { get; }
    public bool CanExecuteAction { get; protected set; }
    public ICommand ExecuteActionCommand { get; }
    public string ToolTip { get; protected set; }

    protected GlobalSearchDirectoryItemBase(T underlying, IDirectoryService directoryService) : base(underlying)
    {
      this._directoryService = directoryService;
      this._stlxId = underlying.StlxId;
      ExecuteActionCommand = new DelegateCommand(ExecuteAction);
      ViewInDirectoryCommand = new DelegateCommand(ViewInDirectory);
    }

    /// <summary>
    /// Overrides must call this base method for the directory entry to be opened after their own
    /// work.
    /// </summary>
    protected virtual void ViewInDirectory()
    {
      this._directoryService.ViewInDirectory(this._stlxId);
    }
  }
}
