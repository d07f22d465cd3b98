namespace QuabeVia.Components.Community
{
    using System.CodeDom.Compiler;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Controls;

    [ExcludeFromCodeCoverage]
    public partial class Community : UserControl
    {
        /// <summary>Initializes a new instance of the <see cref="Community" /> class.</summary>
        public Community()
        {
            // The parameterless constructor lets XAML and the designer create the view. The other
            // overload chains to it so the template is built before DataContext is set.
            this.InitializeComponent();
        }

        /// <summary>Initializes a new instance of the <see cref="Community" /> class.</summary>
        /// <param name="communityViewModel"> <see cref="ICommunityViewModel" /> dependency.</param>
        public Community(ICommunityViewModel communityViewModel)
            : this()
        {
            this.DataContext = communityViewModel;
        }
    }
}
