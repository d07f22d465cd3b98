/*
 * Holds the buttons of a virtual button board in four observable collections, the left and right
 * halves of two rows. It takes a service through Init and exposes one through
 * VirtualButtonBoardService.
 */
using System.Collections.ObjectModel;

namespace C9ButtonBoard.Wpf.VirtualButtonBoard
{
    public interface IVirtualButtonBoardViewModel
    {
        void Init(IVirtualButtonBoardService virtualButtonBoardService);
        IVirtualButtonBoardService VirtualButtonBoardService { get; }
        ObservableCollection<IVirtualButtonBoardButton> FirstRowLeft { get; }
        ObservableCollection<IVirtualButtonBoardButton> FirstRowRight { get; }
        ObservableCollection<IVirtualButtonBoardButton> SecondRowLeft { get; }
        ObservableCollection<IVirtualButtonBoardButton> SecondRowRight{ get; }
    }
}
