/*
 * Exposes the view model behind a virtual button board view.
 */
namespace C9ButtonBoard.Wpf.VirtualButtonBoard
{
    public interface IVirtualButtonBoardView
    {
        IVirtualButtonBoardViewModel ViewModel { get; }
    }
}
