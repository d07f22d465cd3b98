/*
 * Turns key presses in a search text box into navigation and actions on search results. The
 * behavior hooks the box's PreviewKeyDown when attached and unhooks it when detaching. Up and Down
 * move the selection through the search service's command, Left and Right flip a pagination result
 * between locate and call, Return runs the main view model command that fits the selected result,
 * and Tab is swallowed. A new value set on SelectedItem scrolls the list box to that item.
 */
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DynamicIntercom;
using QuabeVia.Components.DialBoard;
using QuabeVia.Components.DynamicIntercom;
using QuabeVia.Components.Pagination;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using ContactInfo = DalbeDex.Common.Models.ContactInfo;

namespace QuabeVia.Search
{
    [ExcludeFromCodeCoverage]
    public class SearchKeyDownBehavior : Behavior<System.Windows.Controls.TextBox>
    {
        public static readonly DependencyProperty SearchListBoxProperty =
            DependencyProperty.Register("SearchListBox", typeof(ListBox), typeof(SearchKeyDownBehavior), new PropertyMetadata(default(ListBox)));

        public static readonly DependencyProperty MainViewModelProperty =
            DependencyProperty.Register("MainViewModel", typeof(MainViewModel), typeof(SearchKeyDownBehavior), new PropertyMetadata(default(MainViewModel)));

        public static readonly DependencyProperty SearchServiceProperty =
            DependencyProperty.Register("SearchService", typeof(ISearchService), typeof(SearchKeyDownBehavior), new PropertyMetadata(default(ISearchService)));

        /// <summary>
        /// SelectedItem is the only property registered with a change callback, so only its changes
        /// reach RefreshSelectedItem.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(ISearchResult), typeof(SearchKeyDownBehavior), new PropertyMetadata(default(ISearchResult), PropertyChangedCallback));

        /// <summary>
        /// Needed to be able to respond to property change
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as SearchKeyDownBehavior)?.RefreshSelectedItem(e.OldValue as ISearchResult, e.NewValue as ISearchResult);
        }

        private void RefreshSelectedItem(ISearchResult oldValue, ISearchResult newValue)
        {
            // Scrolls only for a real change to a non-null item, so clearing the selection leaves
            // the scroll position alone; SearchListBox must already be set when a non-null item
            // arrives.
            if (oldValue != newValue && newValue != null)
            {
                SearchListBox.ScrollIntoView(newValue);
            }
        }

        public ISearchResult SelectedItem
        {
            get { return (ISearchResult)GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public ListBox SearchListBox
        {
            get { return (ListBox)GetValue(SearchListBoxProperty); }
            set { SetValue(SearchListBoxProperty, value); }
        }

        public MainViewModel MainViewModel
        {
            get { return (MainViewModel)GetValue(MainViewModelProperty); }
            set { SetValue(MainViewModelProperty, value); }
        }

        public ISearchService SearchService
        {
            get { return (ISearchService)GetValue(SearchServiceProperty); }
            set { SetValue(SearchServiceProperty, value); }
        }

        /// <summary>
        /// Left and Right both land here, so either key flips Locate to Call and Call to Locate;
        /// any other action value is left unchanged. The item's inner Item must implement
        /// IMultiActionSearchToggle or the cast throws.
        /// </summary>
        public void KeyPress(IPaginationItem item)
        {
            if (((IMultiActionSearchToggle)item.Item).CurrentLRSearchAction == LeftRightSearchActions.Locate)
            {
                ((IMultiActionSearchToggle)item.Item).CurrentLRSearchAction = LeftRightSearchActions.Call;
            }
            else if (((IMultiActionSearchToggle)item.Item).CurrentLRSearchAction == LeftRightSearchActions.Call)
            {
                ((IMultiActionSearchToggle)item.Item).CurrentLRSearchAction = LeftRightSearchActions.Locate;
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            // PreviewKeyDown tunnels, so this handler runs before the text box handles the key,
            // and setting Handled keeps the key from the box.
            AssociatedObject.PreviewKeyDown += AssociatedObjectOnKeyDown;
        }

        private void AssociatedObjectOnKeyDown(object sender, KeyEventArgs e)
        {
            // Without a search service every key reaches the text box untouched.
            if (SearchService == null)
            {
                return;
            }

            if (e.Key == Key.Down)
            {
                // Passes true for Down and false for Up. Neither key is marked handled, so the
                // text box still receives it.
                SearchService.ChangeSelectedItemCommand.Execute(true);
            }
            else if (e.Key == Key.Up)
            {
                SearchService.ChangeSelectedItemCommand.Execute(false);
            }
            else if (e.Key == Key.Right || e.Key == Key.Left)
            {
                if (SearchService?.SelectedItem != null)
                {
                    if (SearchService.SelectedItem is PaginationItem item)
                    {
                        // Toggling needs all three: the service allows a call, the result allows
                        // toggling, and at least one page is shown. MainViewModel must be set by
                        // now.
                        if (SearchService.CanMakeCall(item)
                            && ((IMultiActionSearchToggle)item.Item).CanSearchResultToggle
                            && MainViewModel.PaginationService.NumberOfPagesDisplayed > 0)
                        {
                            KeyPress(item);
                        }
                    }

                    // Marked handled whenever something is selected, even if nothing toggled, so
                    // the caret stays put. With no selection the arrows reach the text box.
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.Return)
            {
                if (SearchService.SelectedItem != null)
                {
                    if (SearchService.SelectedItem is PaginationItem item)
                    {
                        // The current toggle state picks between the call and locate commands; any
                        // other state runs neither.
                        if (((IMultiActionSearchToggle)item.Item).CurrentLRSearchAction == LeftRightSearchActions.Call)
                        {
                            MainViewModel.CallButtonCommand.Execute(item);
                        }

                        if (((IMultiActionSearchToggle)item.Item).CurrentLRSearchAction == LeftRightSearchActions.Locate)
                        {
                            MainViewModel.LocateButtonCommand.Execute(item);
                        }
                    }
                    else if (SearchService.SelectedItem is DynamicIntercomUser intercom)
                    {
                        var status = intercom.Status;

                        // An intercom is called only for a SIP dynamic user or when its status
                        // allows an outgoing call; otherwise Return does nothing for it.
                        var enableMenuItems = intercom.IsSipDynamicUser || DynamicIntercomExtension.CanMakeOutgoingCall(status);
                        if (enableMenuItems)
                        {
                            MainViewModel.CallIntercomCommand.Execute(intercom);
                        }
                    }
                    else if (SearchService.SelectedItem is ContactInfo contact)
                    {
                        MainViewModel.CallContactCommand.Execute(contact);
                    }
                }

                // Return is handled even when nothing is selected, so the text box never receives
                // it.
                e.Handled = true;
            }
            else if (e.Key == Key.Tab)
            {
                // Swallowing Tab keeps the text box from passing focus on.
                e.Handled = true;
            }
        }

        protected override void OnDetaching()
        {
            // Removing the handler stops a detached text box from still driving this behavior.
            AssociatedObject.PreviewKeyDown -= AssociatedObjectOnKeyDown;
            base.OnDetaching();
        }
    }
}
