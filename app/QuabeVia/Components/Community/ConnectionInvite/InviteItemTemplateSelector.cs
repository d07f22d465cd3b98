/*
 * Picks the list template for an invite item. Member items get MemberTemplate, and every other
 * item, null included, gets GroupTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using C9CallTypes.Intercom.Wpf.IntercomInvite;

namespace QuabeVia.Components.Community.ConnectionInvite
{
    public class InviteItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate MemberTemplate { get; set; }
        public DataTemplate GroupTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is IntercomMemberInviteItem)
            {
                return MemberTemplate;
            }

            return GroupTemplate;
        }
    }
}
