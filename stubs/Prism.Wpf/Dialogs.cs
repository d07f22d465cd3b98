// Stands in for the dialog service of the Prism.Wpf package (Prism.Services.Dialogs): IDialogService opens the view
// registered under a name (RegisterDialog) in a DialogWindow, with its IDialogAware view model.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using Prism.Ioc;

namespace Prism.Services.Dialogs
{
    public enum ButtonResult
    {
        Abort = 3,
        Cancel = 2,
        Ignore = 5,
        No = 7,
        None = 0,
        OK = 1,
        Retry = 4,
        Yes = 6
    }

    public interface IDialogParameters
    {
        bool TryGetValue<T>(string key, out T value);
    }

    public class DialogParameters : IDialogParameters, IEnumerable<KeyValuePair<string, object>>
    {
        private readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        public void Add(string key, object value)
        {
            _entries.Add(new KeyValuePair<string, object>(key, value));
        }

        /// <summary>
        /// Here only a value that already is a T matches. Prism's dialog parameters also convert a
        /// stored value, such as a string, to the requested type.
        /// </summary>
        public bool TryGetValue<T>(string key, out T value)
        {
            foreach (var entry in _entries)
            {
                if (entry.Key == key && entry.Value is T typed)
                {
                    value = typed;
                    return true;
                }
            }

            value = default;
            return false;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public interface IDialogResult
    {
        ButtonResult Result { get; }
    }

    public class DialogResult : IDialogResult
    {
        public DialogResult()
        {
        }

        public DialogResult(ButtonResult result)
        {
            Result = result;
        }

        public ButtonResult Result { get; private set; }
    }

    public interface IDialogAware
    {
        string Title { get; }

        event Action<IDialogResult> RequestClose;

        bool CanCloseDialog();

        void OnDialogClosed();

        void OnDialogOpened(IDialogParameters parameters);
    }

    public interface IDialogService
    {
        void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback);

        void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback);
    }

    public class DialogWindow : Window
    {
        public IDialogResult Result { get; set; }
    }

    public class DialogService : IDialogService
    {
        // The view model type registered with each dialog view type.
        internal static readonly Dictionary<Type, Type> ViewModels = new Dictionary<Type, Type>();

        private readonly IContainerProvider _containerProvider;

        public DialogService(IContainerProvider containerProvider)
        {
            _containerProvider = containerProvider;
        }

        public void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            ShowDialogInternal(name, parameters, callback, false);
        }

        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            ShowDialogInternal(name, parameters, callback, true);
        }

        private void ShowDialogInternal(string name, IDialogParameters parameters, Action<IDialogResult> callback, bool isModal)
        {
            var content = (FrameworkElement)_containerProvider.Resolve(typeof(object), name);
            // Here a view without a DataContext gets its view model only from the ViewModels
            // table. Prism's own dialog service wires it through ViewModelLocator, which also
            // finds view models by naming convention.
            if (content.DataContext == null && ViewModels.TryGetValue(content.GetType(), out var viewModelType))
                content.DataContext = _containerProvider.Resolve(viewModelType);

            var viewModel = (IDialogAware)content.DataContext;
            var window = new DialogWindow
            {
                Content = content,
                DataContext = viewModel,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            window.SetBinding(Window.TitleProperty, new Binding(nameof(IDialogAware.Title)));
            if (Application.Current?.MainWindow != null && Application.Current.MainWindow != window && Application.Current.MainWindow.IsVisible)
                window.Owner = Application.Current.MainWindow;

            Action<IDialogResult> requestClose = result =>
            {
                window.Result = result;
                window.Close();
            };
            CancelEventHandler closing = (s, e) => e.Cancel = !viewModel.CanCloseDialog();
            viewModel.RequestClose += requestClose;
            window.Closing += closing;
            window.Closed += (s, e) =>
            {
                window.Closing -= closing;
                viewModel.RequestClose -= requestClose;
                viewModel.OnDialogClosed();
                callback?.Invoke(window.Result ?? new DialogResult());
                window.DataContext = null;
                window.Content = null;
            };

            viewModel.OnDialogOpened(parameters ?? new DialogParameters());

            if (isModal)
                window.ShowDialog();
            else
                window.Show();
        }
    }
}
