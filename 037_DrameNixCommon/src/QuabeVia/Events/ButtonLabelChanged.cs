/*
 * A Prism event carrying a ButtonLabelChangeInfo, which pairs a C9RefNum with a new label.
 */
using System;
using Prism.Events;

namespace QuabeVia.Events;

public class ButtonLabelChanged : PubSubEvent<ButtonLabelChangeInfo>
{
}

public class ButtonLabelChangeInfo
{
    /// <summary>
    /// Both arguments must be non-empty; null or "" throws ArgumentNullException, and the private
    /// setters keep the values fixed afterwards.
    /// </summary>
    public ButtonLabelChangeInfo(string c9RefNum, string newLabel)
    {
        if (string.IsNullOrEmpty(c9RefNum))
        {
            throw new ArgumentNullException(nameof(c9RefNum));
        }

        if (string.IsNullOrEmpty(newLabel))
        {
            throw new ArgumentNullException(nameof(newLabel));
        }

        C9RefNum = c9RefNum;
        NewLabel = newLabel;
    }

    public string C9RefNum { get; private set; }
    public string NewLabel { get; private set; }
}
