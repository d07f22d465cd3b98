/*
 * Maps each global search result item to the DataTemplate used to draw it in the results list,
 * based on the item's runtime type. The ten template properties are assigned from outside, and
 * SelectTemplate tests the item against one type per template, falling back to the base selector
 * for anything else.
 */
using System.Windows;
using System.Windows.Controls;
using C9CallTypes.Intercom.Wpf.GlobalSearchView;
using DrameNix.Common.DialPadState;
using QuabeVia.Components.GlobalSearch.SearchResults;
using CommunityGroupTemplateType = QuabeVia.Components.GlobalSearch.SearchResults.GlobalSearchDirectoryGroupItem;
using CommunityUserTemplateType = QuabeVia.Components.GlobalSearch.SearchResults.GlobalSearchDirectoryUserItem;

namespace QuabeVia.Components.GlobalSearch
{
    /// <summary>
    /// A template property left unset yields a null template for its item type.
    /// </summary>
    public class GlobalSearchDataTemplateSelector : DataTemplateSelector
    {
        #region Public Properties

        public DataTemplate StaticHeaderTemplate { get; set; }
        public DataTemplate StaticBannerTemplate { get; set; }
        public DataTemplate OpenSearchInEnhancedDirectoryTemplate { get; set; }
        public DataTemplate ButtonTemplate { get; set; }
        public DataTemplate ExtensionTemplate { get; set; }
        public DataTemplate RecentSearchTemplate { get; set; }
        public DataTemplate DynamicIntercomTemplate { get; set; }
        public DataTemplate ContactTemplate { get; set; }
        public DataTemplate CommunityUserTemplate { get; set; }
        public DataTemplate CommunityGroupTemplate { get; set; }

        #endregion Public Properties

        #region Overrides

        /// <summary>
        /// Cases are tested top to bottom and the first match wins. Order therefore matters where
        /// an item could match more than one case: a type that is both an extension item and an
        /// IGlobalSearchButtonItem would get ExtensionTemplate.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            DataTemplate template;
            switch (item)
            {
                case GlobalSearchStaticHeaderItem _:
                    template = StaticHeaderTemplate;
                    break;

                case GlobalSearchStaticBannerItem _:
                    template = StaticBannerTemplate;
                    break;

                case GlobalSearchOpenEnhancedDirectorySearchItem _:
                    template = OpenSearchInEnhancedDirectoryTemplate;
                    break;

                case GlobalSearchExtensionItem<IAppearance> _:
                    template = ExtensionTemplate;
                    break;

                case IGlobalSearchButtonItem _:
                    template = ButtonTemplate;
                    break;

                case GlobalSearchRecentItem _:
                    template = RecentSearchTemplate;
                    break;

                case GlobalSearchDynamicIntercomItem _:
                    template = DynamicIntercomTemplate;
                    break;

                case GlobalSearchContactItem _:
                    template = ContactTemplate;
                    break;

                // CommunityUserTemplateType and CommunityGroupTemplateType are the aliases
                // declared in the using block for the directory user and group item types.
                case CommunityUserTemplateType _:
                    template = CommunityUserTemplate;
                    break;

                case CommunityGroupTemplateType _:
                    template = CommunityGroupTemplate;
                    break;

                // Null items and unrecognised types reach here. The base WPF selector returns
                // null, which leaves the container to its default presentation.
                default:
                    template = base.SelectTemplate(item, container);
                    break;
            }

            return template;
        }

        #endregion Overrides
    }
}
