/*
 * Child-window code-behind that loads its XAML and, when given one, uses an IErrorManagerViewModel
 * as its DataContext.
 */
using System.Diagnostics.CodeAnalysis;

namespace QuabeVia.Components.ErrorHandling
{
    using System.Security.Permissions;
    using System.Windows;
    using DrameNix.Common.ErrorHandling;
    using MahApps.Metro.SimpleChildWindow;
    using Microsoft.Win32;

    /// <summary>
    /// Interaction logic for ErrorManagerView.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class ErrorManagerView : ChildWindow
    {
        public ErrorManagerView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Chaining to the parameterless constructor loads the XAML before the DataContext is set.
        /// </summary>
        public ErrorManagerView(IErrorManagerViewModel viewModel)
            : this()
        {
            this.DataContext = viewModel;
        }
    }
}
