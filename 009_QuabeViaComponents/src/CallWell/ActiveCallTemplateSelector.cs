/*
 * Chooses the active call template from the object a connection wraps. A cloud dial tone
 * appearance model gets the CDT template, a call model gets the PBX one, and anything else gets
 * null.
 */
using System.Windows;
using System.Windows.Controls;
using DalbeDex.Common.Components.CallManager;
using DrameNix.Common.DialPadState.CallConnections;
using QuabeVia.Components.Cdt;

namespace QuabeVia.Components.CallWell
{
    public class ActiveCallTemplateSelector : DataTemplateSelector
    {
        public DataTemplate PbxActiveCallTemplate { get; set; }
        public DataTemplate CdtActiveCallTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is IConnection connection)
            {
                // This check runs first, so an object implementing both interfaces gets the CDT
                // template.
                if (connection.Underlying is ICdtExtensionAppearanceModel)
                {
                    return CdtActiveCallTemplate;
                }
 
                if (connection.Underlying is ICallModel)
                {
                    return PbxActiveCallTemplate;
                }
            }
 
            return null;
        }
    }
    
 }
