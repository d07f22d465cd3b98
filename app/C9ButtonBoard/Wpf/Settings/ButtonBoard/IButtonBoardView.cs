/*
 * Declares a view exposing a settable data context and a content control.
 */
using System.Windows.Controls;

namespace C9ButtonBoard.Wpf.Settings
{
    public interface IButtonBoardView
    {
        object DataContext { get; set; }

        ContentControl ContentControl { get;}
    }
}
