/*
 * Global search entries that redirect the user elsewhere share an abstract base that exposes an
 * action command. The enhanced-directory item builds that command once, in its constructor. The
 * command logs a usage metric, then opens the directory search with the query captured at
 * construction. When that query is empty or whitespace, it only logs a warning.
 */
using System.Windows.Input;
using DrameNix.Common.EnhancedDirectory;
using C9Logging.Contracts;
using Prism.Commands;

namespace QuabeVia.Components.GlobalSearch
{
    public abstract class GlobalSearchRedirectItemBase : IGlobalSearchItem
    {
        public abstract bool Selectable { get; }
        public abstract bool IsSelected { get; set; }
        public abstract GlobalSearchItemType ItemType { get; }
        public abstract ICommand ExecuteActionCommand { get; }
    }

    public class GlobalSearchOpenEnhancedDirectorySearchItem : GlobalSearchRedirectItemBase
    {
        private readonly IDirectoryService _directoryService;
        private readonly ILogService _logService;

        public GlobalSearchOpenEnhancedDirectorySearchItem(IDirectoryService directoryService, ILogService logService, string header, string searchQuery)
        {
            _directoryService = directoryService;
            _logService = logService;
            Header = header;

            // The query lives only in this closure and the item keeps no other copy of it, so a
            // new query needs a new item.
            ExecuteActionCommand = new DelegateCommand(() =>
            {
                logService.Kpi("User clicks to explore the Directory for more results");
                if (string.IsNullOrWhiteSpace(searchQuery))
                {
                    _logService.Warn($"An empty string was provided as search query");
                    return;
                }

                _directoryService.OpenInEnhancedDirectorySearch(searchQuery);
            });
        }

        public override GlobalSearchItemType ItemType => GlobalSearchItemType.OpenEnhancedDirectorySearch;

        public override bool Selectable => true;

        /// <summary>
        /// A plain auto-property: unlike GlobalSearchItemBase, it raises no change notification
        /// when selection changes.
        /// </summary>
        public override bool IsSelected { get; set; }

        public string Header { get; }

        public override ICommand ExecuteActionCommand { get; }
    }
}
