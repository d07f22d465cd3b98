/*
 * Chooses which of four settable WPF data templates renders an item in a call well by checking the
 * item's runtime type; the templates are plain properties that stay null until assigned.
 */
using System.Windows;
using System.Windows.Controls;
using DrameNix.Common.DialPadState;
using QuabeVia.Components.CallWell;
using QuabeVia.Components.Cdt;
using QuabeVia.Components.DialBoard.Button;
using C9CallTypes.Hoot;
using C9CallTypes.ShoutDown;
using C9CallTypes.Group;
using C9CallTypes.CloudDialTone;

namespace QuabeVia.Components.CallWell
{
    public class CompositeCallWellContentTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// An unassigned template property makes SelectTemplate return null even for an item whose
        /// type matches.
        /// </summary>
        public DataTemplate ShoutDownTemplate { get; set; }
        public DataTemplate GroupTemplate { get; set; }
        public DataTemplate NonMultiCastHootTemplate { get; set; }
        
        public DataTemplate CloudDialToneBoxOnTemplate { get; set; }

        /// <summary>
        /// Items are matched by their concrete view-model type, and the first check that matches
        /// decides the template; anything unrecognised gets null and no template.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The is checks also accept derived types, so a subclass of ShoutDownViewModel still
            // gets ShoutDownTemplate.
            if (item is ShoutDownViewModel)
            {
                return ShoutDownTemplate;
            }

            if (item is GroupModel)
            {
                return GroupTemplate;
            }

            if (item is NonMultiCastHootViewModel)
            {
                return NonMultiCastHootTemplate;
            }

            // Items of type CdtExtensionAppearanceModel are shown with the template stored in
            // CloudDialToneBoxOnTemplate.
            if ((item is CdtExtensionAppearanceModel))
            {
                return CloudDialToneBoxOnTemplate;
            }

            return null;
        }
    }
}
