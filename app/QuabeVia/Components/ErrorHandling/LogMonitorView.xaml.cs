/*
 * Shows a log monitor as a MahApps child window; the parameterless constructor loads the XAML
 * content, and the second chains to it, then binds the given view model as DataContext. LogItem
 * holds one entry's level, message, exception and timestamp.
 */
using MahApps.Metro.SimpleChildWindow;
using C9Logging.Contracts;
using System;
using Prism.Mvvm;
using System.Diagnostics.CodeAnalysis;

namespace QuabeVia.Components.ErrorHandling
{
    [ExcludeFromCodeCoverage]
    public partial class LogMonitorView : ChildWindow
    {
        public LogMonitorView()
        {
            InitializeComponent();
        }
    
        public LogMonitorView(ILogMonitorViewModel viewModel) : this()
        {
            this.DataContext = viewModel;
        }
    }

    internal class LogItem : BindableBase
    {
        private LogLevel _level;
        private string _message;
        private Exception _exception;
        private DateTime _timestamp;
    }
}
