/*
 * Defines a Prism event whose payload pairs a C9RefNum with a new label. The payload constructor
 * throws ArgumentNullException when either value is null or empty.
 */
using System;
using Prism.Events;

namespace QuabeVia.Events
{
    public class ButtonLabelChanged : PubSubEvent<ButtonLabelChangeInfo>
    {
    }

    public class ButtonLabelChangeInfo
    {
        public ButtonLabelChangeInfo(string c9RefNum, string newLabel)
        {
            if (String.IsNullOrEmpty(c9RefNum))
                throw new ArgumentNullException("c9RefNum");
            if (String.IsNullOrEmpty(newLabel))
                throw new ArgumentNullException("newLabel");

            C9RefNum = c9RefNum;
            NewLabel = newLabel;
        }

        /// <summary>
        /// Both properties are set only in the constructor, so a payload cannot change after
        /// publishing.
        /// </summary>
        public string C9RefNum { get; private set; }
        public string NewLabel { get; private set; }
    }
}
