/*
 * Dialog contract for confirm, triple-option, delete, input, single custom button and view
 * dialogs. The confirm variants return bool?, which allows a third, null result.
 */
using DrameNix.Common.Events;
using System.Collections.Generic;

namespace DrameNix.Common.Services
{
    public interface IDialogService
    {
        bool? ShowDialog(string title, string message, DialogType type);

        TripleOptionPromptResponse ShowDialogTripleOption(string title, string message, DialogType type);

        bool? ShowDialogDeleteCdtLa(string title, string messageBeforeBold, string messageBold, string messageAfterBold);

        /// <summary>
        /// Takes a maximum input length, an error message and a list of invalid values, plus
        /// optional prefilled text; submitButtonText defaults to "OK".
        /// </summary>
        string ShowInputDialog(string title, string message, int inputMaxLength, string errorMessageWhenInvalid, IList<string> invalidValues, string prePopulatedInput = null, string submitButtonText = "OK");

        /// <summary>
        /// countDown defaults to false and countDownSeconds to 0.
        /// </summary>
        bool? ShowDialogCustomSingleButton(string title, string message, string buttonContent, DialogType type, bool countDown = false, int countDownSeconds = 0);

        void ShowDialogView(System.Type view, System.Type viewModel);
        void ShowDialog(string name, string key, object value);
    }
}
