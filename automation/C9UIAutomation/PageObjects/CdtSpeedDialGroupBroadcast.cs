using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    /// <summary>
    /// Group broadcast entry of a CDT Speed Dial button that can be selected or deselected.
    /// </summary>
    public class CdtSpeedDialGroupBroadcast : ICdtSpeedDialGroupBroadcast
    {
        /// <summary>
        /// The checkbox is kept so that IsSelected reads the live checked state each time.
        /// ButtonLabel, by contrast, is captured once.
        /// </summary>
        private ICheckBoxElement _checkBox;

        /// <summary>
        /// Gets the label of the button.
        /// </summary>
        public string ButtonLabel { get; }

        /// <summary>
        /// Gets a boolean value that indicates whether the entry is selected.
        /// </summary>
        public bool IsSelected => _checkBox.Checked;

        /// <summary>
        /// The checkbox element must be found at construction. The label is read from its text
        /// element at the same moment.
        /// </summary>
        internal CdtSpeedDialGroupBroadcast(CdtSpeedDialGroupBroadcastPageBase pageBase)
        {
            // Holding the element lets Select and IsSelected act on the same control later without
            // locating it again.
            _checkBox = pageBase.GetSelectedCheckBox();
            ButtonLabel = pageBase.GetButtonLabelText().Name;
        }

        /// <summary>
        /// Selects or deselects the entry.
        /// </summary>
        /// <param name="select">True to select, false to deselect</param>
        public void Select(bool select = true)
        {
            ((ICheckable)_checkBox).Check(select);
        }

        /// <summary>
        /// Deselects the entry.
        /// </summary>
        public void DeSelect()
        {
            // Deselects by unchecking the checkbox through the shared Select path.
            Select(false);
        }
    }
}
