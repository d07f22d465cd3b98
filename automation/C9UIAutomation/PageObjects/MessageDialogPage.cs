/*
 * Page objects for modal message dialogs: MessageDialogPage wraps a dialog window and offers one
 * member for each button or text part a dialog can have, while thin subclasses declare, through
 * marker interfaces, which parts each dialog kind has. Each action first tests whether this object
 * implements the matching marker interface, throws with the dialog Type if it does not, and
 * otherwise clicks or reads the element returned by the base class getter. Close picks a button by
 * trying the markers in a fixed order, and some subclasses send Yes and No to the OK and Cancel
 * buttons. Which concrete subclass a caller constructs decides which calls get past their guards.
 */
using DrameNix.Common.Automation;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Events;
using C9UIAutomation.Elements;
using System;
using System.Collections.Generic;

namespace C9UIAutomation.PageObjects
{
    public class MessageDialogPage : MessageDialogPageBase, IMessageDialogPage
    {
        public MessageDialogPage(IWindowElement windowElement) : base(windowElement)
        {
        }

        /// <summary>
        /// The base Type is converted through ToDialogType on each read, and every guard's error
        /// message reads it, so a failing call also queries the dialog's type.
        /// </summary>
        public DialogType Type => base.Type.ToDialogType();
        /// <summary>
        /// Goes through GetTitle, so reading this property is guarded by the message marker just as
        /// GetTitle is.
        /// </summary>
        public string Title => GetTitle();

        /// <summary>
        /// The first case that matches wins, so for a dialog that has several of these markers the
        /// order of the cases decides the button. For example, YesNoCancelMessageDialogPage lists
        /// both the cancel and the yes/no markers, so the cancel case matches first and Cancel is
        /// clicked, not No. Reordering the cases changes how multi-button dialogs are dismissed. A
        /// dialog with none of the six markers reaches the default case and throws.
        /// </summary>
        public virtual void Close()
        {
            switch (this)
            {
                case IMessageDialogHasCancelButton _:
                    GetCancelButton().Click();
                    break;
                case IMessageDialogHasYesNoButton _:
                    GetNoButton().Click();
                    break;
                case IMessageDialogHasNowLaterButton _:
                    GetLaterButton().Click();
                    break;
                case IMessageDialogHasDismissButton _:
                    GetDismissButton().Click();
                    break;
                case IMessageDialogHasExitButton _:
                    GetExitButton().Click();
                    break;
                case IMessageDialogHasShutdownButton _:
                    GetShutdownButton().Click();
                    break;
                default:
                    throw new Exception($"Not sure how to close this type of MessageDialog: {Type}");
            }
        }

        /// <summary>
        /// Guarded by the same marker as GetMessage, because the title and the body text both
        /// belong to the message part of the dialog.
        /// </summary>
        public string GetTitle()
        {
            if (!(this is IMessageDialogHasMessage))
                throw new Exception("The dialog window does not contain a message");

            return GetMessageTitleText().Text;
        }

        public string GetMessage()
        {
            if (!(this is IMessageDialogHasMessage))
                throw new Exception("The dialog window does not contain a message");

            return GetMessageText().Text;
        }

        /// <summary>
        /// Builds a plain-data copy of every multi-line block. For each block returned by the base
        /// it reads the title text, then reads the bold and normal text of each line. The strings
        /// are read during this call, so the returned list does not follow later changes on screen.
        /// </summary>
        public IEnumerable<MultiLineMessage> GetMultiLineMessages()
        {
            if (!(this is IMessageDialogHasMultiLineMessage))
                throw new Exception($"Incorrect message dialog type: {Type}");

            var messages = new List<MultiLineMessage>();
            foreach (MultiLineMessagePageBase multiLineMessagePageBase in base.GetMultiLineMessages())
            {
                // The line list starts empty and is filled through newMessage.Lines below. This
                // works because the struct keeps a reference to that same list, and readonly only
                // prevents the field from being reassigned.
                MultiLineMessage newMessage = new MultiLineMessage(multiLineMessagePageBase.GetTitleText().Text, new List<MultiLineMessageLine>());

                foreach (MultiLineMessageLinePageBase multiLineMessageLinePageBase in multiLineMessagePageBase.GetMultiLineMessageLines())
                {
                    newMessage.Lines.Add(new MultiLineMessageLine
                    {
                        BoldText = multiLineMessageLinePageBase.GetBoldMessageText().Text,
                        NormalText = multiLineMessageLinePageBase.GetNormalMessageText().Text
                    });
                }
                // Added after its lines are filled. A struct copy still points at the same list,
                // so the order of these two steps would not change the result.
                messages.Add(newMessage);
            }
            return messages;
        }

        /// <summary>
        /// Reads the dialog text as three spans in display order: the text before the bold part,
        /// the bold part, and the text after it. This keeps the emphasis that a single GetMessage
        /// string would lose.
        /// </summary>
        public DeleteCdtMessage GetDeleteCdtMessage()
        {
            if (!(this is IDeleteCdtMessageDialogPage))
                throw new Exception($"Incorrect message dialog type: {Type}");

            return new DeleteCdtMessage
            {
                BeforeBoldMessage = GetBeforeBoldMessageText().Text,
                BoldMessage = GetBoldMessageText().Text,
                AfterBoldMessage = GetAfterBoldMessageText().Text
            };
        }

        /// <summary>
        /// Returns the same dialog as IMessageDialogPage so further calls can be chained on the
        /// result.
        /// </summary>
        public IMessageDialogPage SetInputText(string value)
        {
            if (!(this is IMessageDialogHasInputTextBox))
                throw new Exception($"Incorrect message dialog type: {Type}");

            // Writes through the text box's SetValue, and GetInputText reads the same box's Value
            // back.
            GetInputTextBox().SetValue(value);
            return this;
        }

        public string GetInputText()
        {
            if (!(this is IMessageDialogHasInputTextBox))
                throw new Exception($"Incorrect message dialog type: {Type}");

            return GetInputTextBox().Value;
        }

        public void Cancel()
        {
            if (!(this is IMessageDialogHasCancelButton))
                throw new Exception($"Incorrect message dialog type: {Type}");

            GetCancelButton().Click();
        }

        public void Ok()
        {
            if (!(this is IMessageDialogHasOkButton))
                throw new Exception($"Incorrect message dialog type: {Type}");

            GetOkButton().Click();
        }

        public void Submit()
        {
            if (!(this is IMessageDialogHasSubmitButton))
                throw new Exception($"Incorrect message dialog type: {Type}");

            GetSubmitButton().Click();
        }

        public void Shutdown()
        {
            if (!(this is IMessageDialogHasShutdownButton))
                throw new Exception($"Incorrect message dialog type: {Type}");

            GetShutdownButton().Click();
        }

        /// <summary>
        /// Virtual so that subclasses whose affirmative and negative buttons are OK and Cancel can
        /// redirect it. Yes and No share the single yes/no marker.
        /// </summary>
        public virtual void Yes()
        {
            if (!(this is IMessageDialogHasYesNoButton))
                throw new Exception($"Incorrect message dialog type: {Type}");

            GetYesButton().Click();
        }

        public virtual void No()
        {
            if (!(this is IMessageDialogHasYesNoButton))
                throw new Exception($"Incorrect message dialog type: {Type}");

            GetNoButton().Click();
        }

        /// <summary>
        /// ClearOnThisPage and ClearOnAllPages are both guarded by the one clear-on-page marker, so
        /// a dialog passes both guards or neither.
        /// </summary>
        public void ClearOnThisPage()
        {
            if (!(this is IMessageDialogHasClearOnPageButton))
                throw new Exception($"Incorrect message dialog type: {Type}");

            GetClearOnThisPageButton().Click();
        }

        public void ClearOnAllPages()
        {
            if (!(this is IMessageDialogHasClearOnPageButton))
                throw new Exception($"Incorrect message dialog type: {Type}");

            GetClearOnAllPagesButton().Click();
        }

        public void Reload()
        {
            if (!(this is IMessageDialogHasReloadButton))
                throw new Exception($"Incorrect message dialog type: {Type}");

            GetReloadButton().Click();
        }

        public void Dismiss()
        {
            if (!(this is IMessageDialogHasDismissButton))
                throw new Exception($"Incorrect message dialog type: {Type}");

            GetDismissButton().Click();
        }

        /// <summary>
        /// Now and Later also share one marker. Close relies on that marker too, clicking Later to
        /// dismiss.
        /// </summary>
        public void Now()
        {
            if (!(this is IMessageDialogHasNowLaterButton))
                throw new Exception($"Incorrect message dialog type: {Type}");

            GetNowButton().Click();
        }

        public void Later()
        {
            if (!(this is IMessageDialogHasNowLaterButton))
                throw new Exception($"Incorrect message dialog type: {Type}");

            GetLaterButton().Click();
        }

        public void Exit()
        {
            if (!(this is IMessageDialogHasExitButton))
                throw new Exception($"Incorrect message dialog type: {Type}");

            GetExitButton().Click();
        }

        public void Clear()
        {
            if (!(this is IMessageDialogHasClearButton))
                throw new Exception($"Incorrect message dialog type: {Type}");

            GetClearButton().Click();
        }

        public void Leave()
        {
            if (!(this is IMessageDialogHasLeaveButton))
                throw new Exception($"Incorrect message dialog type: {Type}");

            GetLeaveButton().Click();
        }

        public void Remove()
        {
            if (!(this is IMessageDialogHasRemoveButton))
                throw new Exception($"Incorrect message dialog type: {Type}");

            GetRemoveButton().Click();
        }

        public void Delete()
        {
            if (!(this is IMessageDialogHasDeleteButton))
                throw new Exception($"Incorrect message dialog type: {Type}");

            GetDeleteButton().Click();
        }

        public void Continue()
        {
            if (!(this is IMessageDialogHasContinueButton))
                throw new Exception($"Incorrect message dialog type: {Type}");

            GetContinueButton().Click();
        }
    }

    /// <summary>
    /// A mutable value type with no other behaviour. Title can be reassigned freely, and copies of
    /// the struct share one Lines list, so lines added through any copy are seen by all of them.
    /// </summary>
    public struct MultiLineMessage
    {
        public string Title;
        /// <summary>
        /// Readonly stops the reference from being replaced but not the list from being changed.
        /// GetMultiLineMessages depends on this when it adds lines after construction.
        /// </summary>
        public readonly List<MultiLineMessageLine> Lines;

        public MultiLineMessage(string title, List<MultiLineMessageLine> lines) {
            Title = title;
            Lines = lines;
        }
    }

    /// <summary>
    /// These subclasses add no logic of their own. The marker interfaces each one lists decide
    /// which guarded members pass and which button Close chooses.
    /// </summary>
    public class CancelClearMessageDialogPage : MessageDialogPage, ICancelClearMessageDialogPage, IMessageDialogHasMessage, IMessageDialogHasClearButton, IMessageDialogHasCancelButton
    {
        public CancelClearMessageDialogPage(IWindowElement windowElement) : base(windowElement)
        {
        }
    }

    public class CancelClearOnThisPageClearOnAllPagesMessageDialogPage : MessageDialogPage, ICancelClearOnThisPageClearOnAllPagesMessageDialogPage, IMessageDialogHasMessage, IMessageDialogHasClearOnPageButton, IMessageDialogHasCancelButton
    {
        public CancelClearOnThisPageClearOnAllPagesMessageDialogPage(IWindowElement windowElement) : base(windowElement)
        {
        }
    }

    public class CancelDeleteMessageDialogPage : MessageDialogPage, ICancelDeleteMessageDialogPage, IMessageDialogHasMessage, IMessageDialogHasDeleteButton, IMessageDialogHasCancelButton
    {
        public CancelDeleteMessageDialogPage(IWindowElement windowElement) : base(windowElement)
        {
        }
    }

    public class CancelLeaveMessageDialogPage : MessageDialogPage, ICancelLeaveMessageDialogPage, IMessageDialogHasMessage, IMessageDialogHasLeaveButton, IMessageDialogHasCancelButton
    {
        public CancelLeaveMessageDialogPage(IWindowElement windowElement) : base(windowElement)
        {
        }
    }

    public class CancelMessageDialogPage : MessageDialogPage, ICancelMessageDialogPage, IMessageDialogHasMessage, IMessageDialogHasCancelButton
    {
        public CancelMessageDialogPage(IWindowElement windowElement) : base(windowElement)
        {
        }
    }

    public class CancelRemoveMessageDialogPage : MessageDialogPage, ICancelRemoveMessageDialogPage, IMessageDialogHasMessage, IMessageDialogHasRemoveButton, IMessageDialogHasCancelButton
    {
        public CancelRemoveMessageDialogPage(IWindowElement windowElement) : base(windowElement)
        {
        }
    }

    public class CustomTextSingleMessageDialogPage : MessageDialogPage, ICustomTextSingleMessageDialogPage, IMessageDialogHasMessage, IMessageDialogHasOkButton, IMessageDialogHasCancelButton
    {
        public CustomTextSingleMessageDialogPage(IWindowElement windowElement) : base(windowElement)
        {
        }
    }

    /// <summary>
    /// Lists the continue and cancel markers but no message marker. Its text is meant to be read
    /// with GetDeleteCdtMessage.
    /// </summary>
    public class DeleteCdtMessageDialogPage : MessageDialogPage, IDeleteCdtMessageDialogPage, IMessageDialogHasContinueButton, IMessageDialogHasCancelButton
    {
        public DeleteCdtMessageDialogPage(IWindowElement windowElement) : base(windowElement)
        {
        }
    }

    /// <summary>
    /// Lists the multi-line marker instead of the single-message marker, so its text is read with
    /// GetMultiLineMessages.
    /// </summary>
    public class DismissMessageDialogPage : MessageDialogPage, IDismissMessageDialogPage, IMessageDialogHasMultiLineMessage, IMessageDialogHasDismissButton
    {
        public DismissMessageDialogPage(IWindowElement windowElement) : base(windowElement)
        {
        }
    }

    public class ExitMessageDialogPage : MessageDialogPage, IExitMessageDialogPage, IMessageDialogHasMessage, IMessageDialogHasExitButton
    {
        public ExitMessageDialogPage(IWindowElement windowElement) : base(windowElement)
        {
        }
    }

    public class InputSubmitMessageDialogPage : MessageDialogPage, IInputSubmitMessageDialogPage, IMessageDialogHasMessage, IMessageDialogHasInputTextBox, IMessageDialogHasCancelButton, IMessageDialogHasSubmitButton
    {
        public InputSubmitMessageDialogPage(IWindowElement windowElement) : base(windowElement)
        {
        }
    }

    public class NowLaterMessageDialogPage : MessageDialogPage, INowLaterMessageDialogPage, IMessageDialogHasMessage, IMessageDialogHasNowLaterButton
    {
        public NowLaterMessageDialogPage(IWindowElement windowElement) : base(windowElement)
        {
        }
    }

    public class OkCancelMessageDialogPage : MessageDialogPage, IOkCancelMessageDialogPage, IMessageDialogHasMessage, IMessageDialogHasOkButton, IMessageDialogHasCancelButton
    {
        public OkCancelMessageDialogPage(IWindowElement windowElement) : base(windowElement)
        {
        }
    }

    public class OkMessageDialogPage : MessageDialogPage, IOkMessageDialogPage, IMessageDialogHasMessage, IMessageDialogHasOkButton
    {
        public OkMessageDialogPage(IWindowElement windowElement) : base(windowElement)
        {
        }
    }

    public class ReloadDismissMessageDialogPage : MessageDialogPage, IReloadDismissMessageDialogPage, IMessageDialogHasMultiLineMessage, IMessageDialogHasReloadButton, IMessageDialogHasDismissButton
    {
        public ReloadDismissMessageDialogPage(IWindowElement windowElement) : base(windowElement)
        {
        }
    }

    public class ShutdownMessageDialogPage : MessageDialogPage, IShutdownMessageDialogPage, IMessageDialogHasMessage, IMessageDialogHasShutdownButton
    {
        public ShutdownMessageDialogPage(IWindowElement windowElement) : base(windowElement)
        {
        }
    }

    public class ViewMessageDialogPage : MessageDialogPage, IViewMessageDialogPage
    {
        public ViewMessageDialogPage(IWindowElement windowElement) : base(windowElement)
        {
        }
    }

    /// <summary>
    /// Lists the OK and Cancel markers and maps Yes and No onto those buttons.
    /// </summary>
    public class WarningMessageDialogPage : MessageDialogPage, IWarningMessageDialogPage, IMessageDialogHasMessage, IMessageDialogHasOkButton, IMessageDialogHasCancelButton
    {
        public WarningMessageDialogPage(IWindowElement windowElement) : base(windowElement)
        {
        }

        /// <summary>
        /// Yes calls Ok, so the check that applies is the OK marker, not the yes/no marker used by
        /// the base Yes.
        /// </summary>
        public override void Yes()
        {
            Ok();
        }

        public override void No()
        {
            Cancel();
        }
    }

    public class YesNoCancelMessageDialogPage : MessageDialogPage, IYesNoCancelMessageDialogPage, IMessageDialogHasMessage, IMessageDialogHasYesNoButton, IMessageDialogHasCancelButton
    {
        public YesNoCancelMessageDialogPage(IWindowElement windowElement) : base(windowElement)
        {
        }
    }

    /// <summary>
    /// Despite the name, this class lists the OK and Cancel markers, not the yes/no marker. Its
    /// overrides send Yes and No through Ok and Cancel.
    /// </summary>
    public class YesNoMessageDialogPage : MessageDialogPage, IYesNoMessageDialogPage, IMessageDialogHasMessage, IMessageDialogHasOkButton, IMessageDialogHasCancelButton
    {
        public YesNoMessageDialogPage(IWindowElement windowElement) : base(windowElement)
        {
        }

        public override void Yes()
        {
            Ok();
        }

        public override void No()
        {
            Cancel();
        }
    }
}
