using System.Windows;

namespace DrameNix.Common.Controls.ChippedSearchControl
{
    /// <summary>
    /// Text section of the chipped search control
    /// </summary>
    public interface IChippedSearchSection
    {
        /// <summary>
        /// Free text typed around the chips.
        /// </summary>
        string Text { get; set; }
    }
}
