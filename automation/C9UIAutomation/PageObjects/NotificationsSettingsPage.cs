/*
 * Reads and changes notification settings: the busy ring type radio group, the busy ring tone and
 * activity indicator delay combo boxes, a dynamic intercom popup toggle and a preview button.
 * Combo box reads and writes expand a collapsed box first and collapse it again afterwards,
 * leaving an already open box open. Lookups by name throw when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class NotificationsSettingsPage : NotificationsSettingsPageBase, INotificationsSettingsPage
    {
        public NotificationsSettingsPage(IWindowElement windowElement)
            : base(windowElement)
        {
        }

        public void SelectBusyRingType(string busyRingType)
        {
            // string.Equals here is an ordinal, case-sensitive comparison, so a name that differs
            // only in letter case is not found and leads to the exception below; the first
            // matching button is the one selected.
            var radioButton = GetBusyNotificationRadioButtonGroup().GetItems().FirstOrDefault(button => button.Name.Equals(busyRingType));
            if (radioButton == null)
            {
                throw new Exception("radio button " + busyRingType + " not found");
            }

            radioButton.Select();
        }

        public string GetSelectedBusyRingType()
        {           
            var button = GetBusyNotificationRadioButtonGroup().GetSelectedButton();
            // Throws rather than returning null when no button in the group is checked.
            if (button == null)
            {
                throw new Exception("checked radio button not found");
            }
            return button.Name;
        }

        public IList<string> GetBusyRingToneList()
        {
            var comboBox = GetBusyRingComboBoxList();
            // The state is captured before expanding so that only a box this method opened is
            // collapsed again; the collected list is returned as it is, even when empty.
            var isCollapsed = comboBox.IsCollapsed;
            if (isCollapsed)
            {
                //Expand the comboBox so that the whole item list collection is being added
                comboBox.Expand();
            }
            var ringToneList = comboBox.GetItems().Select(ringTone => ringTone.Name).ToList();
            if (isCollapsed)
            {
                //Collapses the comboBox after collected all the items name
                comboBox.Collapse();
            }
            return ringToneList;
        }

        public string GetSelectedBusyRingTone()
        {
            // Reads the current selection without expanding the box.
            return GetBusyRingComboBoxList().GetSelectedItem().Name;
        }

        public void SetBusyRingTone(string ringTone)
        {
            var comboBox = GetBusyRingComboBoxList();
            // Expands a collapsed box so SelectItemByName can reach the items, then restores the
            // collapsed state once the selection is made.
            var isCollapsed = comboBox.IsCollapsed;
            if (isCollapsed)
            {
                comboBox.Expand();
            }            
            comboBox.SelectItemByName(ringTone);
            if (isCollapsed)
            {
                comboBox.Collapse();
            }            
        }

        /// <summary>
        /// Called with no argument this turns the popup toggle on; pass false to turn it off.
        /// </summary>
        public void SetDicmNotificationsEnabled(bool enabled = true)
        {
            GetDynamicIntercomPopupToggleButton().Check(enabled);
        }

        public bool GetDicmNotificationsEnabled()
        {
            return GetDynamicIntercomPopupToggleButton().Checked;
        }

        public IList<string> GetActivityIndicatorDelayList()
        {
            var comboBox = GetActivityIndicatorDelayComboBoxList();
            // Follows the same expand, collect, collapse order as GetBusyRingToneList.
            var isCollapsed = comboBox.IsCollapsed;
            if (isCollapsed)
            {
                //Expand the comboBox so that the whole item list collection is being added
                comboBox.Expand();
            }
            var delayList = comboBox.GetItems().Select(delay => delay.Name).ToList();
            if (isCollapsed)
            {
                //Collapses the comboBox after collected all the items name
                comboBox.Collapse();
            }
            return delayList;
        }

        public string GetSelectedActivityIndicatorDelay()
        {
            return GetActivityIndicatorDelayComboBoxList().GetSelectedItem().Name;
        }

        public void SetActivityIndicatorDelay(string delayText)
        {
            var comboBox = GetActivityIndicatorDelayComboBoxList();
            var isCollapsed = comboBox.IsCollapsed;
            if (isCollapsed)
            {
                comboBox.Expand();
            }
            comboBox.SelectItemByName(delayText);
            if (isCollapsed)
            {
                comboBox.Collapse();
            }
        }

        public void ClickPreview()
        {
            GetPreviewButtonElement().Click();
        }
    }
}
