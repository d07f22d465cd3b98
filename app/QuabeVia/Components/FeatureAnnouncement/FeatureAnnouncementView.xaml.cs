/*
 * Child window that, whenever its data context changes to a FeatureAnnouncementPage, rebuilds the
 * ContentText block by turning each of the page's TextInlines into a formatted Run.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Documents;
using MahApps.Metro.SimpleChildWindow;

namespace QuabeVia.Components.FeatureAnnouncement
{
    public partial class FeatureAnnouncementView : ChildWindow
    {
        public FeatureAnnouncementView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor so the XAML is loaded before DataContext is set.
        /// </summary>
        public FeatureAnnouncementView(IFeatureAnnouncementViewModel viewModel) : this()
        {
            this.DataContext = viewModel;
        }

        private void FrameworkElement_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Clears first so runs from the previous page never remain, even when the new context
            // brings no text.
            ContentText.Inlines.Clear();
            // Leaves the text empty unless the new context is a page with TextInlines; pages
            // without an image have null TextInlines.
            if ((e.NewValue as FeatureAnnouncementPage)?.TextInlines == null)
            {
                return;
            }
            foreach (var item in (e.NewValue as FeatureAnnouncementPage).TextInlines)
            {
                // Each inline becomes one Run in its original order, keeping that segment's own
                // weight and style.
                ContentText.Inlines.Add(
                        new Run(item.RawText)
                        {
                            FontWeight = item.FontWeight,
                            FontStyle = item.FontStyle
                        }
                    );
            }
        }
    }
}
