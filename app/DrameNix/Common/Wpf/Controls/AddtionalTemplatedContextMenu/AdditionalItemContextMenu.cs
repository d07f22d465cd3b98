/*
 * A ContextMenu that exposes an extra DataTemplate as a bindable dependency property and supplies
 * a custom automation peer.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using DrameNix.Common.Automation;

namespace DrameNix.Common.Wpf.Controls.AddtionalTemplatedContextMenu
{
    [ExcludeFromCodeCoverage] // This is a UI control, unit tests are not an efficient or effective means of testing this logic
    public class AdditionalItemContextMenu : ContextMenu
    {
        /// <summary>
        /// Registered with a null default, so the extra part has no template until one is set or
        /// bound.
        /// </summary>
        public static readonly DependencyProperty AdditionalPartTemplateProperty = DependencyProperty.Register("AdditionalPartTemplate",
            typeof(DataTemplate),
            typeof(AdditionalItemContextMenu),
            new PropertyMetadata(null));

        public DataTemplate AdditionalPartTemplate
        {
            get => (DataTemplate)GetValue(AdditionalPartTemplateProperty);
            set => SetValue(AdditionalPartTemplateProperty, value);
        }

        /// <summary>
        /// Replaces the standard ContextMenu peer with the shared custom one.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new CustomGenericUiElementAutomationPeer(this);
        }
    }
}
