/*
 * Holds one button's name plus its latching and pinned flags; the debugger view shows only name
 * and latching.
 */
namespace DrameNix.Common.Components.UserPreferences
{
    using System.Diagnostics;


    [DebuggerDisplay("Name={Name}, IsLatching={IsLatching}")]
    public class ButtonInfo
    {
        #region Public Properties
        public string Name { get; set; }
        public bool IsLatching { get; set; }
        public bool Pinned { get; set; } 
        #endregion
    }
}
