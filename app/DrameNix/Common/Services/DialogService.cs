/*
 * Shows modal message dialogs from any thread. Five of the public methods check dispatcher access.
 * Off the UI thread they run the same work through the synchronous Dispatcher.Invoke and copy the
 * result out through a captured local, so the caller blocks until the dialog closes. Each of these
 * dialogs is a new C9MessageDialog, built with the container and owned by the application's main
 * window. ShowDialogView and the named ShowDialog overload call through with no dispatcher check,
 * and the named overload goes to Prism's own dialog service.
 */
namespace DrameNix.Common.Services;

using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using DispatcherProvider;
using Prism.Ioc;
using Controls.Dialog;
using Events;
using Prism.Services.Dialogs;

/// <summary>
/// This service is used to interact with Prism's inbuilt DialogService
/// This class is Thread Safe
/// </summary>
public class DialogService : IDialogService
{
    /// <summary>
    /// Supplies the UI dispatcher that every access check and Invoke uses.
    /// </summary>
    private readonly IDispatcherProvider _provider;
    private readonly IContainerProvider _container;

    /// <summary>
    /// Resolved once in the constructor and used only by the named ShowDialog overload.
    /// </summary>
    private readonly Prism.Services.Dialogs.IDialogService _prismDialogService;

    public DialogService(IDispatcherProvider provider, IContainerProvider container)
    {
        _provider = provider;
        _container = container;

        _prismDialogService = _container.Resolve<Prism.Services.Dialogs.IDialogService>();
    }

    /// <inheritdoc />
    public bool? ShowDialog(string title, string message, DialogType type)
    {
        // After marshaling, this calls the private overload, which checks access again. That
        // second check passes on the UI thread, so the dialog is shown directly.
        if (!_provider.Dispatcher.CheckAccess())
        {
            bool? result = null;

            // Invoke waits for the delegate, so result is already assigned when it is returned
            // below.
            _provider.Dispatcher.Invoke(() => { result = ShowDialog(title, message, type, false, 0); });

            return result;
        }

        return ShowDialog(title, message, type, false, 0);
    }

    /// <summary>
    /// The public overload always passes false and 0 here. countDown and countDownSeconds go to the
    /// dialog unchanged.
    /// </summary>
    bool? ShowDialog(string title, string message, DialogType type, bool countDown, int countDownSeconds)
    {
        if (!_provider.Dispatcher.CheckAccess())
        {
            bool? result = null;

            _provider.Dispatcher.Invoke((Action)(() =>
            {
                // The dialog is created inside the delegate so that it belongs to the dispatcher's
                // thread, which the main window also belongs to. Setting Owner across threads
                // would fail.
                var dialog = new C9MessageDialog(_container) {Owner = Application.Current.MainWindow};
                result = dialog.ShowDialogWithInfo(title, message, type, countDown, countDownSeconds);
            }));

            return result;
        }

        var newDialog = new C9MessageDialog(_container) {Owner = Application.Current.MainWindow};
        return newDialog.ShowDialogWithInfo(title, message, type, countDown, countDownSeconds);
    }

    /// <inheritdoc />
    public bool? ShowDialogCustomSingleButton(string title,
                                              string message,
                                              string buttonContent,
                                              DialogType type,
                                              bool countDown = false,
                                              int countDownSeconds = 0)
    {
        // Same marshaling pattern as ShowDialog; the button text and countdown values are passed
        // to the dialog unchanged.
        if (!_provider.Dispatcher.CheckAccess())
        {
            bool? result = null;

            _provider.Dispatcher.Invoke((Action)(() =>
            {
                var dialog = new C9MessageDialog(_container) {Owner = Application.Current.MainWindow};
                result = dialog.ShowDialogWithCustomSingleButton(title,
                                                                 message,
                                                                 buttonContent,
                                                                 type,
                                                                 countDown,
                                                                 countDownSeconds);
            }));

            return result;
        }

        var newDialog = new C9MessageDialog(_container) {Owner = Application.Current.MainWindow};
        return newDialog.ShowDialogWithCustomSingleButton(title,
                                                          message,
                                                          buttonContent,
                                                          type,
                                                          countDown,
                                                          countDownSeconds);
    }

    /// <inheritdoc />
    public bool? ShowDialogDeleteCdtLa(string title, string messageBeforeBold, string messageBold, string messageAfterBold)
    {
        // The message comes in three parts so the dialog can render the middle part in bold. All
        // three parts are passed through unchanged.
        if (!_provider.Dispatcher.CheckAccess())
        {
            bool? result = null;

            _provider.Dispatcher.Invoke((Action)(() =>
            {
                var dialog = new C9MessageDialog(_container) {Owner = Application.Current.MainWindow};
                result = dialog.ShowDialogForDeleteCdtLa(title,
                                                         messageBeforeBold,
                                                         messageBold,
                                                         messageAfterBold);
            }));

            return result;
        }

        var newDialog = new C9MessageDialog(_container) {Owner = Application.Current.MainWindow};
        return newDialog.ShowDialogForDeleteCdtLa(title,
                                                  messageBeforeBold,
                                                  messageBold,
                                                  messageAfterBold);
    }

    /// <inheritdoc />
    public TripleOptionPromptResponse ShowDialogTripleOption(string title, string message, DialogType type)
    {
        if (!_provider.Dispatcher.CheckAccess())
        {
            // Starts at the enum's default value and is overwritten with the user's choice once
            // the delegate runs.
            TripleOptionPromptResponse result = default(TripleOptionPromptResponse);

            _provider.Dispatcher.Invoke((Action)(() =>
            {
                var dialog = new C9MessageDialog(_container) {Owner = Application.Current.MainWindow};
                result = dialog.ShowDialogWithInfoTripleOption(title, message, type, false, 0);
            }));

            return result;
        }

        var newDialog = new C9MessageDialog(_container) {Owner = Application.Current.MainWindow};
        return newDialog.ShowDialogWithInfoTripleOption(title, message, type, false, 0);
    }

    /// <summary>
    /// Both paths pass inputMaxLength as the maximum length of the input in the dialog
    /// shown.
    /// </summary>
    public string ShowInputDialog(string title,
                                  string message,
                                  int inputMaxLength,
                                  string errorMessageWhenInvalid,
                                  IList<string> invalidValues,
                                  string prePopulatedInput = null,
                                  string submitButtonText = "OK")
    {
        // Returns whatever text the dialog gives back, which crosses threads through the captured
        // result variable.
        if (!_provider.Dispatcher.CheckAccess())
        {
            string result = null;

            _provider.Dispatcher.Invoke(() =>
            {
                var dialog = new C9MessageDialog(_container) {Owner = Application.Current.MainWindow};
                result = dialog.ShowDialogWithInput(title,
                                                    message,
                                                    inputMaxLength,
                                                    errorMessageWhenInvalid,
                                                    invalidValues,
                                                    prePopulatedInput,
                                                    submitButtonText);
            });

            return result;
        }

        var newDialog = new C9MessageDialog(_container) {Owner = Application.Current.MainWindow};
        return newDialog.ShowDialogWithInput(title,
                                             message,
                                             inputMaxLength,
                                             errorMessageWhenInvalid,
                                             invalidValues,
                                             prePopulatedInput,
                                             submitButtonText);
    }

    /// <summary>
    /// Runs on the calling thread with no dispatcher check, unlike the methods above.
    /// </summary>
    public void ShowDialogView(Type view, Type viewModel)
    {
        // Both types come from the container, so they must be resolvable. The view must also be a
        // FrameworkElement and the view model an IMessageDialogViewModel, or the casts throw.
        var viewInstance = (FrameworkElement)_container.Resolve(view);
        var viewModelInstance = (IMessageDialogViewModel)_container.Resolve(viewModel);

        var newDialog = new C9MessageDialog(_container) {Owner = Application.Current.MainWindow};

        newDialog.ShowDialogView(viewInstance, viewModelInstance);
    }

    public void ShowDialog(string name, string key, object value)
    {
        // Wraps the single key and value as Prism DialogParameters. The null callback means the
        // dialog's result is not observed here.
        var dialogParameters = new DialogParameters { { key, value } };

        _prismDialogService.ShowDialog(name, dialogParameters, null);
    }
}
