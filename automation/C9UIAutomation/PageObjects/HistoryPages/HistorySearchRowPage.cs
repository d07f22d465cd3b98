/*
 * Reads one call history result row, column by column. Column one gives direction, missed state
 * and call type, and column two gives the label, participants, numbers and caller id. Column three
 * gives the intercom participants, start time and duration, and column four holds the action
 * buttons. Most values are read lazily into backing fields, while IsOutgoing and IsMissed are read
 * again on every access. Cache copies all values into a separate object, which the results page
 * keeps after the row scrolls away.
 */
using System;
using System.Runtime.InteropServices;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects.HistoryPages
{
    public class HistorySearchRowPage : HistorySearchRowPageBase, IHistorySearchRowPage
    {
        /// <summary>
        /// Holds the parsed id once a read succeeds; if parsing fails it stays at its default,
        /// which makes the next access read again.
        /// </summary>
        private Guid _automationId;
        private bool _isOutgoing;
        private bool _isMissed;
        /// <summary>
        /// String fields start empty and mark a value as not yet read, so a value that reads as
        /// empty is fetched again on every access.
        /// </summary>
        private string _callType = string.Empty;
        private string _buttonLabel = string.Empty;
        private string _displayedParticipants = string.Empty;
        private string _preferredNumber = string.Empty;
        private string _extension = string.Empty;
        private string _callerIdInfo = string.Empty;
        private string _displayedParticipantsDynamicIcm = string.Empty;
        private string _startTime = string.Empty;
        private string _duration = string.Empty;

        public HistorySearchRowPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {

        }

        public IHistorySearchRowPageCache Cache()
        {
            // Calls every getter, so all lazy fields are fetched from the UI now, and IsOutgoing
            // and IsMissed reflect the moment of this call.
            return new HistorySearchRowPageCache(AutomationId, IsOutgoing, IsMissed, CallType, ButtonLabel,
                DisplayedParticipants, PreferredNumber, Extension, CallerIdInfo, DisplayedParticipantsDynamicIcm,
                StartTime, Duration);
        }

        public Guid AutomationId
        {
            get
            {
                try
                {
                    if (_automationId == default(Guid))
                    {
                        // The id comes from the ItemStatus of the row's entry element; a status
                        // that does not parse as a GUID leaves the field at its default, and that
                        // default is returned.
                        Guid.TryParse(WaitCreateElement<IElement>(Locate.ByAutomationId("CallHistoryEntryAutomationId"))
                            .ItemStatus, out _automationId);
                    }

                    return _automationId;
                }
                catch (InvalidOperationException e)
                {
                    throw new InvalidOperationException();
                }
            }
        }

        public bool IsOutgoing
        {
            get
            {
                try
                {
                    // Column one is looked up again on each access, since this value is not
                    // cached.
                    var columnOneElement =  GetColumnOne();
                    // The direction element is located relative to column one and its ItemStatus
                    // is parsed as a bool: "True" gives true, and anything that does not parse
                    // gives false.
                    bool.TryParse(WaitCreateElement<IElement>(Locate.ByAutomationId("CallHistoryEntryPageCallDirection", ReferenceType.Relative, columnOneElement))
                        .ItemStatus, out _isOutgoing);

                    return _isOutgoing;
                }
                catch (InvalidOperationException e)
                {
                    throw new InvalidOperationException();
                }
            }
        }

        public bool IsMissed
        {
            get
            {
                try
                {
                    // Column one's own ItemStatus is parsed the same way as in IsOutgoing, and the
                    // field is overwritten on each access.
                    bool.TryParse(GetColumnOne().ItemStatus, out _isMissed);

                    return _isMissed;
                }
                catch (InvalidOperationException e)
                {
                    throw new InvalidOperationException();
                }
            }
        }

        public string CallType
        {
            get
            {
                try
                {
                    if (string.IsNullOrEmpty(_callType))
                    {
                        var columnOneElement =  GetColumnOne();
                        // The call type is column one's ItemType, not the text of a child element.
                        _callType = columnOneElement.ItemType;
                    }

                    return _callType;
                }
                catch (InvalidOperationException e)
                {
                    throw new InvalidOperationException();
                }
            }
        }

        public string ButtonLabel
        {
            get
            {
                try
                {
                    if (string.IsNullOrEmpty(_buttonLabel))
                    {
                        var columnTwoElement = GetColumnTwo();
                        // When the label element is not returned, ?. and ?? give an empty string,
                        // which is stored and so triggers a fresh read next time.
                        _buttonLabel = GetTextElement("CallHistoryEntryDisplayLabel", columnTwoElement)?.Text ?? string.Empty;
                    }

                    return _buttonLabel;
                }
                catch (InvalidOperationException e)
                {
                    throw new InvalidOperationException();
                }
            }
        }

        public string DisplayedParticipants
        {
            get
            {
                try
                {
                    if (string.IsNullOrEmpty(_displayedParticipants))
                    {
                        var columnTwoElement = GetColumnTwo();
                        _displayedParticipants = GetTextElement("CallHistoryEntryDisplayedCallers", columnTwoElement)?.Text ?? string.Empty;
                    }

                    return _displayedParticipants;
                }
                catch (InvalidOperationException e)
                {
                    throw new InvalidOperationException();
                }
            }
        }

        public string PreferredNumber
        {
            get
            {
                try
                {
                    if (string.IsNullOrEmpty(_preferredNumber))
                    {
                        var columnTwoElement = GetColumnTwo();
                        // PreferredNumber and Extension are separate text elements in column two
                        // and are cached independently.
                        _preferredNumber = GetTextElement("CallHistoryEntryPreferredNumber", columnTwoElement)?.Text ?? string.Empty;
                    }

                    return _preferredNumber;
                }
                catch (InvalidOperationException e)
                {
                    throw new InvalidOperationException();
                }
            }
        }

        public string Extension
        {
            get
            {
                try
                {
                    if (string.IsNullOrEmpty(_extension))
                    {
                        IElement columnTwoElement = GetColumnTwo();
                        _extension = GetTextElement("CallHistoryEntryExtensionNumber", columnTwoElement)?.Text ??
                                     string.Empty;
                    }

                    return _extension;
                }
                catch (InvalidOperationException e)
                {
                    throw new InvalidOperationException();
                }
            }
        }

        public string CallerIdInfo
        {
            get
            {
                try
                {
                    if (string.IsNullOrEmpty(_callerIdInfo))
                    {
                        var columnTwoElement = GetColumnTwo();
                        _callerIdInfo = GetTextElement("CallHistoryEntryCallerIdInfo", columnTwoElement)?.Text ?? string.Empty;
                    }

                    return _callerIdInfo;
                }
                catch (InvalidOperationException e)
                {
                    throw new InvalidOperationException();
                }
            }
        }

        public string DisplayedParticipantsDynamicIcm
        {
            get
            {
                try
                {
                    if (string.IsNullOrEmpty(_displayedParticipantsDynamicIcm))
                    {
                        var columnThreeElement = GetColumnThree();
                        // Read from column three, unlike the participant text in column two.
                        _displayedParticipantsDynamicIcm = GetTextElement("CallHistoryEntryDynamicIcmCallers", columnThreeElement)?.Text ?? string.Empty;
                    }

                    return _displayedParticipantsDynamicIcm;
                }
                catch (InvalidOperationException e)
                {
                    throw new InvalidOperationException();
                }
            }
        }

        public string StartTime
        {
            get
            {
                try
                {
                    if (string.IsNullOrEmpty(_startTime))
                    {
                        var columnThreeElement = GetColumnThree();
                        // This is the value SelectSearchResultByStartTime compares against, so it
                        // must match the displayed text exactly.
                        _startTime = GetTextElement("CallHistoryEntryStartTime", columnThreeElement)?.Text ?? string.Empty;
                    }

                    return _startTime;
                }
                catch (InvalidOperationException e)
                {
                    throw new InvalidOperationException();
                }
            }
        }

        public string Duration
        {
            get
            {
                try
                {
                    if (string.IsNullOrEmpty(_duration))
                    {
                        var columnThreeElement = GetColumnThree();
                        // The duration is returned as displayed, with no time parsing.
                        _duration = GetTextElement("CallHistoryEntryDuration", columnThreeElement)?.Text ?? string.Empty;
                    }

                    return _duration;
                }
                catch (InvalidOperationException e)
                {
                    throw new InvalidOperationException();
                }
            }
        }

        public void ClickRedialButton()
        {
            var columnFourElement = GetColumnFour();
            // The Redial button is searched inside column four; if it is not returned, nothing is
            // clicked and no error is raised.
            GetButtonElement("Redial", columnFourElement)?.Click();
        }

        public void ClickAddButton()
        {
            var columnFourElement = GetColumnFour();
            GetButtonElement("Add", columnFourElement)?.Click();
        }

        public IIntercomConfirmationPage ClickAddIcmButton()
        {
            var columnFourElement = GetColumnFour();
            GetButtonElement("AddIcm", columnFourElement)?.Click();
            // The confirmation page is built on the window rather than the row, and it is returned
            // even when no AddIcm button was found and nothing was clicked.
            return new IntercomConfirmationPage(this.WindowElement);
        }

        public bool HasAddButton()
        {
            // These existence checks search by automation id without the column-four reference
            // that the click methods use.
            return TryCreateElement<IButtonElement>(Locate.ByAutomationId("Add"), out _);
        }

        public bool HasRedialButton()
        {
            return TryCreateElement<IButtonElement>(Locate.ByAutomationId("Redial"), out _);
        }

        public bool HasAddIcmButton()
        {
            return TryCreateElement<IButtonElement>(Locate.ByAutomationId("AddIcm"), out _);
        }
    }
}
