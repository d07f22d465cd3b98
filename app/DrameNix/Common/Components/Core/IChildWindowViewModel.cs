using System.ComponentModel;

namespace DrameNix.Common.Components.Core
{
    /// <summary>
    /// Interface that defines view characteristics specific to a childwindow
    /// </summary>
    public interface IChildWindowViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The child window binds to this flag; setting it false closes the window.
        /// </summary>
        bool IsOpen { get; set; }
    }
}
