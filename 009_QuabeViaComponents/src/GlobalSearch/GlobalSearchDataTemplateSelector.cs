/*
 * Chooses the template for each global search list entry by testing the item's runtime type
 * against eight item types in a fixed order and returning the matching template property, which is
 * set from XAML; anything else goes to the base DataTemplateSelector.
 */
using System.Windows;
using System.Windows.Controls;

namespace QuabeVia.Components.GlobalSearch
{
   public class GlobalSearchDataTemplateSelector : DataTemplateSelector
   {
      public DataTemplate StaticHeaderTemplate { get; set; }
      public DataTemplate StaticBannerTemplate { get; set; }
      public DataTemplate ButtonTemplate { get; set; }
      public DataTemplate RecentSearchTemplate { get; set; }
      public DataTemplate DynamicIntercomTemplate { get; set; }
      public DataTemplate ContactTemplate { get; set; }

      public DataTemplate CommunityUserTemplate { get; set; }
      public DataTemplate CommunityGroupTemplate { get; set; }

      public override DataTemplate SelectTemplate(object item,
             DependencyObject container)
      {
         // The first matching test wins, so an item that fits several checks, such as a header
         // item that also implements IGlobalSearchButtonItem, gets the earlier template; a matched
         // template that was left unset returns null rather than falling back to base.
         if (item is GlobalSearchStaticHeaderItem)
         {
            return StaticHeaderTemplate;
         }

         if (item is GlobalSearchStaticBannerItem)
         {
            return StaticBannerTemplate;
         }

         if (item is IGlobalSearchButtonItem)
         {
            return ButtonTemplate;
         }

         if (item is GlobalSearchRecentItem)
         {
            return RecentSearchTemplate;
         }

         if (item is GlobalSearchDynamicIntercomItem)
         {
            return DynamicIntercomTemplate;
         }

         if (item is GlobalSearchContactItem)
         {
            return ContactTemplate;
         }

         if (item is GlobalSearchCommunityUserItem)
         {
            return CommunityUserTemplate;
         }

         if (item is GlobalSearchCommunityGroupItem)
         {
            return CommunityGroupTemplate;
         }

         return base.SelectTemplate(item, container);
      }
   }
}
