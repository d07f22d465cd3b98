/*
 * Drives the paged feature announcement dialog. Opening copies the service's pages and selects the
 * first one. Next, Previous and Goto move both a shared page index and CurrentPage, then refresh
 * the commands' enabled state, while Close and Done store the seen versions through the service
 * and close. The index and CurrentPage must stay in step for the commands' CanExecute checks to be
 * correct. Learn More opens a link only for an absolute HTTPS URI whose authority the service
 * allows.
 */
using C9Logging.Contracts;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using C9CallTypes.CloudDialTone.Contracts;
using DrameNix.Common.Components.Core;

namespace QuabeVia.Components.FeatureAnnouncement
{
    public class FeatureAnnouncementViewModel : BindableBase, 
        IFeatureAnnouncementViewModel
    {
        private readonly IFeatureAnnouncementService _featureAnnouncementService;
        private readonly ILogService _logService;

        private IList<FeatureAnnouncementPage> _pages;
        private FeatureAnnouncementPage _currentPage;
        private bool _isOpen;
        private int _currentPageIndex;

        public FeatureAnnouncementViewModel(
            IFeatureAnnouncementService featureAnnouncementService,
            ILogService logService)
        {
            _featureAnnouncementService = featureAnnouncementService;
            _logService = logService;

            // An empty list sets no current page, so _currentPage stays null until IsOpen loads
            // real pages.
            Pages = new List<FeatureAnnouncementPage>();
            CloseCommand = new DelegateCommand(() => 
            {
                _featureAnnouncementService.SaveFeatureAnnouncement();
                // The page number is logged 1-based.
                _logService.Kpi($"User pressed Close on Feature Announcements on page {_currentPageIndex+1}");
                IsOpen = false;
            });
            DoneCommand = new DelegateCommand(() => 
            {
                _featureAnnouncementService.SaveFeatureAnnouncement();
                _logService.Kpi("User pressed Done on Feature Announcements");
                IsOpen = false;
            }, () => _currentPageIndex == Pages.Count - 1);

            NextCommand = new DelegateCommand(() => 
            {
                // The index is incremented before the lookup. CanExecute keeps it in range only
                // when the UI honours it.
                CurrentPage = Pages.ElementAt(++_currentPageIndex);
                NextCommand?.RaiseCanExecuteChanged();
                PreviousCommand?.RaiseCanExecuteChanged();
                DoneCommand?.RaiseCanExecuteChanged();
                _logService.Kpi($"User pressed Next on Feature Announcements. User sees page {_currentPageIndex+1}");
            }, () => _currentPageIndex < Pages.Count-1);
            PreviousCommand = new DelegateCommand(() => 
            {
                CurrentPage = Pages.ElementAt(--_currentPageIndex);
                NextCommand?.RaiseCanExecuteChanged();
                PreviousCommand?.RaiseCanExecuteChanged();
                DoneCommand?.RaiseCanExecuteChanged();
                _logService.Kpi($"User pressed Previous on Feature Announcements. User sees page {_currentPageIndex+1}");
            }, () => _currentPageIndex > 0);

            GotoCommand = new DelegateCommand<FeatureAnnouncementPage>((page) =>
            {
                CurrentPage = page;
                // The index is looked up after the page is set; CanExecute requires the page to be
                // in Pages, so IndexOf does not return -1 here.
                _currentPageIndex = Pages.IndexOf(page);
                NextCommand?.RaiseCanExecuteChanged();
                PreviousCommand?.RaiseCanExecuteChanged();
                DoneCommand?.RaiseCanExecuteChanged();
                _logService.Kpi($"User pressed Nav Bar on Feature Announcements. User sees page {_currentPageIndex+1}");
            }, (page) => Pages.Contains(page));
            // Try It Now does nothing with its path.
            TryItNowCommand = new DelegateCommand<string>( (string path) => 
            {
            });
            LearnMoreCommand = new DelegateCommand<string>( (string path) => 
            {
                // Opens a link only for well-formed HTTPS URIs on an allowed host. A relative URI
                // has no scheme and is ignored.
                if (Uri.IsWellFormedUriString(path, UriKind.RelativeOrAbsolute) &&
                Uri.TryCreate(path, UriKind.RelativeOrAbsolute, out var uri) && 
                uri.IsAbsoluteUri &&
                uri.Scheme == Uri.UriSchemeHttps &&
                _featureAnnouncementService.AllowAuthority(uri.Authority))
                {
                    // Reached only for an absolute HTTPS URI on an allowed authority; relative,
                    // HTTP and other-host links are ignored.
                    Process.Start(uri.AbsoluteUri);
                }
            });
        }

        public bool IsOpen 
        { 
            get { return _isOpen; }
            set 
            {
                // Acts only on a real change, so setting true while already open does not reload
                // the pages.
                if (SetProperty(ref _isOpen, value))
                {
                    if (value) 
                    {
                        // The Pages setter selects the first page and assigns _currentPage, so the
                        // CurrentPage setter that follows has a non-null page to deselect. At
                        // least one loaded page is needed, because First throws on an empty list.
                        Pages = _featureAnnouncementService.FeatureAnnouncements.Pages.ToList();
                        CurrentPage = Pages.First();

                        // The index is reset before the command states are refreshed, so Previous
                        // is disabled and Next depends on the page count.
                        _currentPageIndex = 0;
                        NextCommand?.RaiseCanExecuteChanged();
                        PreviousCommand?.RaiseCanExecuteChanged();
                        DoneCommand?.RaiseCanExecuteChanged();
                    }
                }
            }
        }

        public ICommand CloseCommand { get; }
        public ICommand GotoCommand { get; }
        public DelegateCommand DoneCommand { get; }
        public DelegateCommand NextCommand { get; }
        public DelegateCommand PreviousCommand { get; }
        public ICommand TryItNowCommand { get; }
        public ICommand LearnMoreCommand { get; }
        public IList<FeatureAnnouncementPage> Pages
        {
            get { return _pages; }
            set
            {
                SetProperty(ref _pages, value);
                // This marks the first page selected even when the same list is assigned again; it
                // does not clear IsSelected on pages from an earlier list.
                if (_pages?.Any() == true)
                {
                    _currentPage = _pages.First();
                    _currentPage.IsSelected = true;
                }
            }
        }
        public FeatureAnnouncementPage CurrentPage
        {
            get { return _currentPage; }
            set 
            { 
                // Both the old and the new page must be non-null. Assigning the same page
                // deselects and then reselects it, so it stays selected.
                _currentPage.IsSelected = false;
                SetProperty(ref _currentPage, value); 
                _currentPage.IsSelected = true;
            }
        }
        /// <summary>
        /// Both arguments are ignored; the call only opens the dialog.
        /// </summary>
        public void Init(TaskCompletionSource<BoxOnInfo> completeSource, string buttonLabel)
        {
            IsOpen = true;
        }

        public void Logout()
        {
            // Closing here skips SaveFeatureAnnouncement, so the versions are not stored and the
            // announcement can show again.
            if (IsOpen)
            {
                _logService.Kpi("User logged out while Feature Announcements were on screen");
                IsOpen = false;
            }
        }
    }
}
