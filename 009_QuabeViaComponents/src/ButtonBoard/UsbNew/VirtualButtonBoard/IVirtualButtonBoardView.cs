namespace QuabeVia.Components.ButtonBoard.UsbNew.VirtualButtonBoard
{
    public interface IVirtualButtonBoardView
    {
        /// <summary>
        /// The view exposes its view model.
        /// </summary>
        IVirtualButtonBoardViewModel ViewModel { get; }
    }
}
