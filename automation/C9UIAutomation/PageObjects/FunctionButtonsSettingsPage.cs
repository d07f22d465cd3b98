/*
 * Reads and changes, through UI automation, which function is assigned to each function button and
 * the focus-mode volume slider that goes with each button. Every public method first turns the
 * button into a control through a private switch over Left, Middle and Right, using getters from
 * the base class, so any other button value throws before any control is touched. The combo box
 * methods remember whether the list was collapsed, expand it to do their work, and collapse it
 * again only if they were the ones who opened it, so the screen is left as it was found. The
 * setters return the page itself so that calls can be chained on the page interface.
 */
using DrameNix.Common.Automation;
using DrameNix.Common.FunctionKeys;
using C9UIAutomation.Elements;
using System;
using System.Collections.Generic;
using System.Linq;

namespace C9UIAutomation.PageObjects
{
    public class FunctionButtonsSettingsPage : FunctionButtonsSettingsPageBase, IFunctionButtonsSettingsPage
    {
        public FunctionButtonsSettingsPage(IWindowElement windowElement)
            : base(windowElement)
        { }

        /// <summary>
        /// Returns the labels exactly as shown, such as "Do Not Record", not MappedFunctionKey
        /// values; ToList builds the list at once so it does not read the control again after the
        /// box is collapsed.
        /// </summary>
        public IEnumerable<string> GetFunctionList(FunctionButton functionButton)
        {
            var comboBoxList = GetComboBoxList(functionButton);

            var isCollapsed = comboBoxList.IsCollapsed;
            if (isCollapsed)
            {
                comboBoxList.Expand();
            }

            // The names are read here, while the box is still expanded, before it is collapsed
            // again.
            var functions = comboBoxList.GetItems().Select(function => function.Name).ToList();

            // The IsExpanded check skips Collapse when the box is no longer open by this point, so
            // Collapse is only called on an open list.
            if (isCollapsed && comboBoxList.IsExpanded)
            {
                comboBoxList.Collapse();
            }

            return functions;
        }

        /// <summary>
        /// Reads the current selection without expanding the box; it gives back the label text, so
        /// its result must go through the label-to-key mapping before it can be compared with
        /// SetSelectedFunction's argument.
        /// </summary>
        public string GetSelectedFunction(FunctionButton functionButton)
        {
            return GetComboBoxList(functionButton).GetSelectedItem().Name;
        }

        public IFunctionButtonsSettingsPage SetSelectedFunction(FunctionButton functionButton,
            MappedFunctionKey mappedFunctionKey)
        {
            var comboBoxList = GetComboBoxList(functionButton);

            // The collapsed state is saved before the enabled wait, so the restore at the end
            // matches the state the box had when the method was called.
            var isCollapsed = comboBoxList.IsCollapsed;
            // Waits up to 10000 ms, polling every 100 ms, for the box to be enabled before
            // touching it.
            if (!Utils.IsTrueBeforeTimeOut(() => comboBoxList.IsEnabled, 10000, 100))
            {
                throw new Exception($"The combo box was not enabled within {10000}ms");
            }
            if (isCollapsed)
            {
                comboBoxList.Expand();
            }

            // Items are matched through NameToMappedFunctionKey, so an unknown item text throws
            // during the search.
            comboBoxList.SelectItem(itm => NameToMappedFunctionKey(itm.Name) == mappedFunctionKey);

            // Waits again because the box can be disabled while the selection is being applied.
            if (!Utils.IsTrueBeforeTimeOut(() => comboBoxList.IsEnabled, 10000, 100))
            {
                throw new Exception($"The combo box was not enabled within {10000}ms");
            }

            // Same restore rule as in GetFunctionList: the box is collapsed only if this call
            // expanded it and it is still open.
            if (isCollapsed && comboBoxList.IsExpanded)
            {
                comboBoxList.Collapse();
            }

            return this;
        }

        public int GetFocusModeVolume(FunctionButton functionButton)
        {
            var volumeSlider = GetFocusModeVolumeSlider(functionButton);
            // The wait result is ignored; after 5000 ms the value is read anyway.
            Utils.IsTrueBeforeTimeOut(() => volumeSlider.IsEnabled, 5000, 250);

            return volumeSlider.Value;
        }

        /// <summary>
        /// As in GetFocusModeVolume, a slider that is still disabled after 5000 ms is set anyway;
        /// polling every 250 ms gives about 20 checks before that happens.
        /// </summary>
        public IFunctionButtonsSettingsPage SetFocusModeVolume(FunctionButton functionButton, int value)
        {
            var volumeSlider = GetFocusModeVolumeSlider(functionButton);
            Utils.IsTrueBeforeTimeOut(() => volumeSlider.IsEnabled, 5000, 250);

            volumeSlider.SetValue(value);
            return this;
        }

        /// <summary>
        /// Reads IsEnabled once with no wait, unlike the getter and setter above, so it reports the
        /// state at that instant.
        /// </summary>
        public bool IsFocusModeVolumeEnabled(FunctionButton functionButton)
        {
            return GetFocusModeVolumeSlider(functionButton).IsEnabled;
        }

        /// <summary>
        /// Left, Middle and Right each map to their own slider getter from the base class, in the
        /// same way that GetComboBoxList maps them to combo boxes.
        /// </summary>
        private IHorizontalSliderElement GetFocusModeVolumeSlider(FunctionButton functionButton)
        {
            switch (functionButton)
            {
                case FunctionButton.Left:
                    return GetLeftFunctionKeyVolumeSlider();
                case FunctionButton.Middle:
                    return GetMiddleFunctionKeyVolumeSlider();
                case FunctionButton.Right:
                    return GetRightFunctionKeyVolumeSlider();
            }

            // Only Left, Middle and Right have sliders; any other enum value throws.
            throw new Exception($"No volume slider for {functionButton}");
        }

        /// <summary>
        /// An unknown button throws here, with its value in the message, before any waiting or
        /// expanding is done.
        /// </summary>
        private IGroupedComboBoxElement GetComboBoxList(FunctionButton functionButton)
        {
            switch (functionButton)
            {
                case FunctionButton.Left:
                    return GetLeftFunctionKeyComboBox();
                case FunctionButton.Middle:
                    return GetMiddleFunctionKeyComboBox();
                case FunctionButton.Right:
                    return GetRightFunctionKeyComboBox();
            }

            throw new Exception($"function button {functionButton} does not exist");
        }

        /// <summary>
        /// Maps the visible item text to a key; the labels and keys do not always share a name,
        /// such as "Do Not Record" mapping to RecordingOnDemand.
        /// </summary>
        private static MappedFunctionKey NameToMappedFunctionKey(string text)
        {
            // Matching is exact and case-sensitive on the whole label, so a label with different
            // casing or an extra space reaches the default case and throws.
            switch (text)
            {
                case "Empty - None":
                    return MappedFunctionKey.Empty;
                case "DND Dial Tone":
                    return MappedFunctionKey.DndDialTone;
                case "Do Not Disturb":
                    return MappedFunctionKey.DndIntercomDialTone;
                case "DND Intercom":
                    return MappedFunctionKey.DndIntercom;
                case "Dynamic Intercom":
                    return MappedFunctionKey.DynamicIntercom;
                case "Global Search":
                    return MappedFunctionKey.GlobalSearch;
                case "Do Not Record":
                    return MappedFunctionKey.RecordingOnDemand;
                case "Focus":
                    return MappedFunctionKey.FocusMode;
                case "Silence":
                    return MappedFunctionKey.SilenceMode;
                case "Silence All":
                    return MappedFunctionKey.SilenceAll;
                case "Playback":
                    return MappedFunctionKey.PlaybackAudioRecording;
                // Group labels 1 to 8 map one to one onto GroupButton1 to GroupButton8.
                case "Group 1":
                    return MappedFunctionKey.GroupButton1;
                case "Group 2":
                    return MappedFunctionKey.GroupButton2;
                case "Group 3":
                    return MappedFunctionKey.GroupButton3;
                case "Group 4":
                    return MappedFunctionKey.GroupButton4;
                case "Group 5":
                    return MappedFunctionKey.GroupButton5;
                case "Group 6":
                    return MappedFunctionKey.GroupButton6;
                case "Group 7":
                    return MappedFunctionKey.GroupButton7;
                case "Group 8":
                    return MappedFunctionKey.GroupButton8;
                default:
                    throw new Exception("Text for mapped function key not recognised");
            }
        }
    }
}
