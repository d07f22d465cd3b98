/*
 * Base for community search results. It holds the identity, firm, location and display fields that
 * subclass constructors fill in. ExecuteActionCommand is created here and calls the subclass's
 * ExecuteAction. It is built without a can-execute predicate, and CanExecuteAction is a plain auto
 * property that raises no change notification.
 */
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Models.Groups;
using Prism.Commands;
using System.Collections.Generic;
using System.Windows.Input;

namespace QuabeVia.Components.GlobalSearch
{
    public abstract class GlobalSearchCommunityItemBase<T> : GlobalSearchItemBase<T>, IGlobalSearchCommunityItem
    {
    
        public string Id { get; protected set; }
        public LoginInfo UserInfo { get; protected set; }
        public List<Group> SelfGroups { get; protected set; }
        public string FirmName { get; protected set; }
        public string FirmId { get; protected set; }
        public string Location { get; protected set; }
        public string Initials { get; protected set; }
        public bool IsInternal { get; protected set; }
        public string Footer { get; protected set; }
        public string ActionText { get; protected set; }
        public bool CanExecuteAction { get; protected set; }
        public ICommand ExecuteActionCommand { get; }
        
        protected abstract void ExecuteAction();

        protected GlobalSearchCommunityItemBase(T underlying)
        :base(underlying)
        {
            // Passing the abstract method as a delegate only binds it. The subclass's code runs
            // when the command executes, after construction has finished.
            this.ExecuteActionCommand = new DelegateCommand(this.ExecuteAction);
        }
    }
}
