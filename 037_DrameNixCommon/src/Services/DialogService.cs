/*
 * Shows modal message, single-button, delete-confirmation, three-option and text-input dialogs,
 * each one a new C9MessageDialog that receives the container and is owned by the application's
 * main window. Each method except ShowDialogView first checks whether the caller is on the
 * dispatcher's thread. If it is not, it builds and shows the dialog inside a blocking
 * Dispatcher.Invoke, captures the answer in a local through the closure, and returns it. A
 * background caller therefore gets the user's answer back synchronously. ShowDialogView resolves a
 * view and view model from the container and shows them on the calling thread with no dispatcher
 * check.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Controls.Dialog;
using DrameNix.Common.Events;
using Prism.Ioc;

namespace DrameNix.Common.Services
{
    public class DialogService : IDialogService
    {
        private readonly IDispatcherProvider _provider;
        private readonly IContainerProvider _container;

        public DialogService(IDispatcherProvider provider, IContainerProvider container)
        {
            _provider = provider;
            _container = container;
        }

        /// <summary>
        /// Off the UI thread, this hands off to the private overload inside Invoke. There
        /// CheckAccess is then true, so the overload takes its direct path instead of invoking a
        /// second time.
        /// </summary>
        public bool? ShowDialog(string title, string message, DialogType type)
        {
            // Invoke blocks until the lambda finishes, so this is overwritten before it is
            // returned. A null result can still come back from the dialog itself.
            bool? vm = null;

            if (!_provider.Dispatcher.CheckAccess())
            {
                _provider.Dispatcher.Invoke(() =>
                {
                    vm = ShowDialog(title, message, type, false, 0);
                });

                return vm;
            }

            return ShowDialog(title, message, type, false, 0);
        }

        /// <summary>
        /// Passes the countdown settings through to C9MessageDialog unchanged. The public
        /// ShowDialog always passes false and 0.
        /// </summary>
        private bool? ShowDialog(string title, string message, DialogType type, bool countDown, int countDownSeconds)
        {
            bool? vm = null;

            if (!_provider.Dispatcher.CheckAccess())
            {
                _provider.Dispatcher.Invoke(() =>
                {
                    var dlg = new C9MessageDialog(_container) { Owner = Application.Current.MainWindow };
                    vm = dlg.ShowDialogWithInfo(title, message, type, countDown, countDownSeconds);
                });

                return vm;
            }

            var dialog = new C9MessageDialog(_container) { Owner = Application.Current.MainWindow };
            return dialog.ShowDialogWithInfo(title, message, type, countDown, countDownSeconds);
        }

        /// <summary>
        /// With the defaults, no countdown is requested.
        /// </summary>
        public bool? ShowDialogCustomSingleButton(string title, string message, string buttonContent, DialogType type, bool countDown = false, int countDownSeconds = 0)
        {
            bool? vm = null;
            if (!_provider.Dispatcher.CheckAccess())
            {
                _provider.Dispatcher.Invoke(() =>
                {
                    var dlg = new C9MessageDialog(_container) { Owner = Application.Current.MainWindow };
                    vm = dlg.ShowDialogWithCustomSingleButton(title, message, buttonContent, type, countDown, countDownSeconds);
                });
                return vm;
            }
            var dialog = new C9MessageDialog(_container) { Owner = Application.Current.MainWindow };
            return dialog.ShowDialogWithCustomSingleButton(title, message, buttonContent, type, countDown, countDownSeconds);
        }

        public bool? ShowDialogDeleteCdtLa(string title, string messageBeforeBold, string messageBold, string messageAfterBold)
        {
            bool? vm = null;

            if (!_provider.Dispatcher.CheckAccess())
            {
                _provider.Dispatcher.Invoke(() =>
                {
                    var dlg = new C9MessageDialog(_container) { Owner = Application.Current.MainWindow };
                    vm = dlg.ShowDialogForDeleteCdtLa(title, messageBeforeBold, messageBold, messageAfterBold);
                });

                return vm;
            }
            var dialog = new C9MessageDialog(_container) { Owner = Application.Current.MainWindow };
            return dialog.ShowDialogForDeleteCdtLa(title, messageBeforeBold, messageBold, messageAfterBold);
        }

        /// <summary>
        /// Returns the dialog's three-way answer instead of a nullable bool.
        /// </summary>
        public TripleOptionPromptResponse ShowDialogTripleOption(string title, string message, DialogType type)
        {
            // Cancel is only a starting value. The synchronous Invoke replaces it before the
            // method returns.
            TripleOptionPromptResponse vm = TripleOptionPromptResponse.Cancel;

            if (!_provider.Dispatcher.CheckAccess())
            {
                _provider.Dispatcher.Invoke(() =>
                {
                    var dlg = new C9MessageDialog(_container) { Owner = Application.Current.MainWindow };
                    vm = dlg.ShowDialogWithInfoTripleOption(title, message, type, false, 0);
                });

                return vm;
            }

            var dialog = new C9MessageDialog(_container) { Owner = Application.Current.MainWindow };
            return dialog.ShowDialogWithInfoTripleOption(title, message, type, false, 0);
        }

        /// <summary>
        /// Returns the text the dialog produces. The list of invalid values and the error message
        /// go to C9MessageDialog unchanged.
        /// </summary>
        public string ShowInputDialog(
            string title,
            string message,
            int inputMaxLength,
            string errorMessageWhenInvalid,
            IList<string> invalidValues,
            string prePopulatedInput = null,
            string submitButtonText = "OK"
            )
        {
            string vm = null;

            if (!this._provider.Dispatcher.CheckAccess())
            {
                this._provider.Dispatcher.Invoke(() =>
                {
                    var dlg = new C9MessageDialog(_container) { Owner = Application.Current.MainWindow };
                    vm = dlg.ShowDialogWithInput(title, message, inputMaxLength, errorMessageWhenInvalid, invalidValues, prePopulatedInput, submitButtonText);
                });

                return vm;
            }
            var dialog = new C9MessageDialog(_container) { Owner = Application.Current.MainWindow };
            return dialog.ShowDialogWithInput(title, message, inputMaxLength, errorMessageWhenInvalid, invalidValues, prePopulatedInput, submitButtonText);
        }

        /// <summary>
        /// Both resolved objects are cast directly. A view type that is not a FrameworkElement, or
        /// a view-model type that does not implement IMessageDialogViewModel, throws
        /// InvalidCastException before any dialog appears.
        /// </summary>
        public void ShowDialogView(Type view, Type viewModel)
        {
            FrameworkElement viewElement = (FrameworkElement)this._container.Resolve(view);
            IMessageDialogViewModel vmModel = (IMessageDialogViewModel)this._container.Resolve(viewModel);

            var dialog = new C9MessageDialog(_container) { Owner = Application.Current.MainWindow };
            dialog.ShowDialogView(viewElement, vmModel);

        }
    }
}
