using System.Windows;
using System.Windows.Controls;

namespace C9ButtonBoard.Wpf.Settings
{
    /// <summary>
    /// Picks the board template by board name. "C9ButtonBoard" gets the extended template and any
    /// other non-empty name gets the standard one.
    /// </summary>
    public class ButtonBoardTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ButtonBoardTemplate { get; set; }
        public DataTemplate ExtendedButtonBoardTemplate { get; set; }
        
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is ButtonBoardViewModel boardModel)
            {
                if (boardModel.BoardName == "C9ButtonBoard")
                {
                    return ExtendedButtonBoardTemplate;
                }

                // Assuming empty BoardName buttons (dummies) don't give us much value, don't show unless they have a real name
                if (!string.IsNullOrEmpty(boardModel.BoardName))
                {
                    return ButtonBoardTemplate;
                }
            }
            
            // Returning null shows nothing for unnamed boards and for items that are not board
            // view models.
            return null;
        }
    }
}
