namespace QuabeVia.Components.DialBoard
{
    /// <summary>
    /// Interaction logic for BlankView.xaml
    /// </summary>
    public partial class BlankView
    {
        /// <summary>
        /// Empty placeholder view.
        /// </summary>
        public BlankView()
        {
            InitializeComponent();
        }
    }
}
