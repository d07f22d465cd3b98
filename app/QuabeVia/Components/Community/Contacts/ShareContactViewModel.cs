/*
 * Runs the share contact dialog. OnLoad copies the contact service's share targets into a private
 * list, reads the contact from the current chain step and marks targets the contact is already
 * shared with as unselectable; OnUnload clears everything again. Typing searches that list by name
 * and rebuilds the visible list as headed sections of groups and individuals, while the select and
 * remove commands toggle whether a target can be picked. Share sends the selected targets for the
 * contact to the contact service and closes the dialog. CanShare gates Share and also decides
 * whether leaving prompts about unsaved changes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using C9Logging.Contracts;
using QuabeVia.Components.Community.FlyOut;
using QuabeVia.Components.GlobalSearch.ButtonCreation;
using QuabeVia.Components.RequestInvitation;
using DrameNix.Common.Community;
using DrameNix.Common.Controls.Dialog;
using DrameNix.Common.Events;
using DrameNix.Common.Wpf.Command;
using QuabeVia.Search;
using Prism.Commands;
using Prism.Mvvm;
using System.Threading.Tasks;
using DrameNix.Common.Services;
using Task = System.Threading.Tasks.Task;


namespace QuabeVia.Components.Community.Contacts
{
    public class ShareContactViewModel : BindableBase, IShareContactViewModel
    {
        private readonly ICommunityContactService _communityContactService;
        private readonly IChainableService _chainableService;
        private readonly IDialogService _dialogService;
        private readonly ISearchHelper _searchHelper;
        private readonly ILogService _logService;
        /// <summary>
        /// The contact being shared. It is null before OnLoad, after a successful Share and after
        /// OnUnload, and CanShare returns false whenever it is null.
        /// </summary>
        private ContactInfoWrapper _contact;

        /// <summary>
        /// The filtered text of the last accepted search. It is emptied after a short or blank
        /// query, which forces the next search to start from the full list.
        /// </summary>
        private string _previousSearchText = string.Empty;
        /// <summary>
        /// Full list of share targets copied from the contact service in OnLoad; any search that
        /// doesn't extend the previous one filters this list.
        /// </summary>
        private readonly List<IShareContactTarget> _shareContactTargetsUnderlying = new List<IShareContactTarget>();

        private ContactShareTarget _sharedWith = ContactShareTarget.FirmShared;
        private ObservableCollection<IShareContactTarget> _shareContactTargetsAvailable = new ObservableCollection<IShareContactTarget>();
        private ObservableCollection<IShareContactTarget> _shareContactTargetsSelected = new ObservableCollection<IShareContactTarget>();
        public ShareContactViewModel(ICommunityContactService communityContactService,
            ISearchHelper searchHelper,
            IChainableService chainableService,
            IDialogService dialogService,
            ILogService logService)
        {
            _communityContactService = communityContactService;
            _searchHelper = searchHelper;
            _chainableService = chainableService;
            _dialogService = dialogService;
            _logService = logService;
            CloseCommand = new DelegateCommand<object>(CloseDialog);
            SearchTargetCommand = new DelegateCommand<string>(SearchShareTargets);
            // Selecting only clears IsSelectable, and the can-execute check refuses a target that
            // is already unselectable, so a target cannot be picked twice.
            SelectTargetCommand = new DelegateCommand<IShareContactTarget>(target => target.IsSelectable = false, x => x.IsSelectable);
            RemoveTargetCommand = new DelegateCommand<IShareContactTarget>(target =>
            {
                // Removing makes the target selectable again and drops it from the selected
                // collection.
                target.IsSelectable = true;
                ShareContactTargetsSelected.Remove(target);
            });
            CancelCommand = new DelegateCommand(() => OnClosed?.Invoke(null));
            ShareCommand = new RelayCommand(Share, CanShare);
        }
        public IEnumerable<ContactShareTarget> VisibilityModesForSharing
        {
            get
            {
                yield return ContactShareTarget.FirmShared;
                yield return ContactShareTarget.Selected;
            }
        }
        public ContactShareTarget SharedWith
        {
            get => _sharedWith;
            set => SetProperty(ref _sharedWith, value);
        }

        public ObservableCollection<IShareContactTarget> ShareContactTargetsAvailable
        {
            get => _shareContactTargetsAvailable;
            set => SetProperty(ref _shareContactTargetsAvailable, value);
        }

        public ObservableCollection<IShareContactTarget> ShareContactTargetsSelected
        {
            get => _shareContactTargetsSelected;
            set => SetProperty(ref _shareContactTargetsSelected, value);
        }

        #region IDialogsViewModel implementation
        public event Action<object> OnClosed;

        #region commands

        public ICommand CloseCommand { get; }
        public ICommand SelectTargetCommand { get; }
        public ICommand RemoveTargetCommand { get; }
        public ICommand SearchTargetCommand { get; }
        public ICommand CancelCommand { get; }
        public ICommand ShareCommand { get; }

        #endregion
        #endregion
        private void CloseDialog(object source)
        {
            OnClosed?.Invoke(source);
        }

        private void SearchShareTargets(string searchText)
        {
            // A blank query or one under two characters empties the visible list and clears the
            // previous text, so the next search starts from the full list.
            if (string.IsNullOrWhiteSpace(searchText) || searchText.Length < 2)
            {
                ShareContactTargetsAvailable.Clear();
                _previousSearchText = string.Empty;
                return;
            }

            // The search helper's filter rules are applied first, and the prefix check below
            // compares the filtered forms of both texts.
            var filteredText = _searchHelper.ApplyFilterRules(searchText);
            List<IShareContactTarget> filteredResults;
            // new request starts with the same portion of text
            if (!string.IsNullOrWhiteSpace(_previousSearchText) && filteredText.StartsWith(_previousSearchText))
            {
                // apply search criteria to previously filtered collection
                filteredResults = ApplySearchFilter(ShareContactTargetsAvailable.ToList(), filteredText);
            }
            else
            {
                // this is a new search criteria. Apply filter to the entire collection
                filteredResults = ApplySearchFilter(_shareContactTargetsUnderlying, filteredText);
            }

            // With no matches the list holds a single "NO MATCHES FOUND" header. Narrowing that
            // list later finds no group or user entries, so "zq" with no match followed by "zqx"
            // shows the header again.
            ShareContactTargetsAvailable = filteredResults.Count > 0
                ? new ObservableCollection<IShareContactTarget>(filteredResults)
                : new ObservableCollection<IShareContactTarget>(new List<IShareContactTarget>
                {
                    new ShareContactTargetChippedSearchHeader { Name = "NO MATCHES FOUND" }
                });

            // Stored even when nothing matched, so a longer query after a miss still takes the
            // narrowing path.
            _previousSearchText = filteredText;
        }

        /// <summary>
        /// Keeps only SharedContactGroup and SharedContactUser entries whose Name contains the
        /// phrase case-insensitively, which drops any old headers. Groups are then listed under
        /// "GROUPS" before individuals under "INDIVIDUALS". For example, "an" over group "Planning"
        /// and user "Anna" gives GROUPS, Planning, INDIVIDUALS, Anna. A section with no matches
        /// gets no header, and no matches at all returns an empty list.
        /// </summary>
        private static List<IShareContactTarget> ApplySearchFilter(List<IShareContactTarget> targets, string searchPhrase)
        {
            var matchedGroups = targets.OfType<SharedContactGroup>().Where(x => x.Name.IndexOf(searchPhrase, StringComparison.InvariantCultureIgnoreCase) >= 0).ToList();
            var matchedUsers = targets.OfType<SharedContactUser>().Where(x => x.Name.IndexOf(searchPhrase, StringComparison.InvariantCultureIgnoreCase) >= 0).ToList();
            var results = new List<IShareContactTarget>(2 + matchedGroups.Count + matchedUsers.Count);
            if (matchedGroups.Count > 0)
            {
                results.Add(new ShareContactTargetChippedSearchHeader { Name = "GROUPS" });
                results.AddRange(matchedGroups);
            }

            if (matchedUsers.Count > 0)
            {
                results.Add(new ShareContactTargetChippedSearchHeader { Name = "INDIVIDUALS" });
                results.AddRange(matchedUsers);
            }

            return results;
        }
        private bool CanShare()
        {
            // Also false after a successful Share or after OnUnload, which is what lets CanUnload
            // close without a prompt.
            if (_contact == null)
            {
                return false;
            }

            // Share sends only the picked users and groups (the share request holds no firm-wide
            // flag), so no mode counts as shareable on its own.
            // SharedWith is tested as bit flags; a chosen flag counts only if at least one target
            // of that type is selected.
            var hasSelectedGroups = (SharedWith & ContactShareTarget.Group) == ContactShareTarget.Group;
            var hasSelectedUsers = (SharedWith & ContactShareTarget.Individual) == ContactShareTarget.Individual;
            return (hasSelectedGroups &&
                                      ShareContactTargetsSelected.OfType<SharedContactGroup>().Any())
                                     || (hasSelectedUsers &&
                                          ShareContactTargetsSelected.OfType<SharedContactUser>().Any());
        }

        /// <summary>
        /// Because this is async void, a failed share is only logged, and the dialog stays open
        /// with its selections.
        /// </summary>
        private async void Share()
        {
            try
            {
                await _communityContactService.ShareContact(_contact, ShareContactTargetsSelected);
                // Cleared before OnClosed, so a later CanUnload check sees nothing to share and
                // does not prompt.
                _contact = null;
                OnClosed?.Invoke(null);
            }
            catch (Exception ex)
            {
                _logService.Warn(ex);
            }
        }

        #region ILifetimeViewModel implementation
        public void OnLoad()
        {
            // The mode is reset on every load rather than carried over from a previous share.
            SharedWith = ContactShareTarget.FirmShared;

            // Appends rather than replaces, so it relies on OnUnload having cleared the list;
            // without that, targets would appear twice in search results.
            _shareContactTargetsUnderlying.AddRange(_communityContactService.ShareContactTargetsAvailable);

            // Reads the contact stored on the chain's current step. It must run before
            // SetExistingTargetsAsNotSelectable, which dereferences _contact.
            _contact = (ContactInfoWrapper)_chainableService.Current.GetParameter();

            SetExistingTargetsAsNotSelectable();
        }

        private void SetExistingTargetsAsNotSelectable()
        {
            // One set holds the ids of every user and group the contact is already shared with;
            // matching targets become unselectable so they cannot be added again.
            var allId = _contact.Contact.SharedToUsers.Cast<IShareContactTarget>()
                .Concat(_contact.Contact.SharedToGroups).Select(x => x.Id).ToImmutableHashSet();
            var matched = 0;
            foreach (var target in _shareContactTargetsUnderlying)
            {
                if (allId.Contains(target.Id))
                {
                    target.IsSelectable = false;
                    // Stops once the number of matches reaches the set size; for 2 users and 1
                    // group the loop exits at the third match. With no existing shares the set is
                    // empty, so nothing matches and the loop runs to the end without changes.
                    if (++matched == allId.Count)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Clears the contact and all three target lists, so the next OnLoad starts from fresh
        /// service data.
        /// </summary>
        public void OnUnload(object obj)
        {
            _contact = null;
            _shareContactTargetsUnderlying.Clear();
            ShareContactTargetsAvailable.Clear();
            ShareContactTargetsSelected.Clear();
        }

        public bool CanUnload()
        {
            // Leaving needs no prompt when nothing could be shared; otherwise the user must
            // confirm losing the selection. For example, after a successful Share _contact is
            // null, CanShare is false and no dialog appears.
            return !CanShare() || PromptCloseWithoutSaving();
        }
        private bool PromptCloseWithoutSaving()
        {
            bool? descardChanges = _dialogService.ShowDialog("Unsaved changes",
                "Unsaved changes will be lost. Do you wish to proceed?",
                DialogType.OkCancel);
            // A dismissed dialog returns null, which counts as not confirming, so the view stays.
            if (descardChanges.GetValueOrDefault())
            {
                return true; // the user confirmed to lose the changes
            }
            return false; // the user didn't confirm to lost the changes, keep the view and changes
        }
        #endregion
    }
}
