/*
 * View model for a virtual button board that splits the service's button list by position into
 * four rows of six. It uses Prism's SetProperty for the service and rows, so bindings are told
 * when Init replaces them. The rows stay null until Init is called.
 */
using C9ButtonBoard.Contracts;
using DrameNix.Common.Components.Audio;
using Prism.Mvvm;
using System.Collections.ObjectModel;
using System.Linq;

namespace QuabeVia.Components.ButtonBoard.UsbNew.VirtualButtonBoard
{
    public class VirtualButtonBoardViewModel : BindableBase, IVirtualButtonBoardViewModel
    {
        private ObservableCollection<IVirtualButtonBoardButton> _firstRowLeft;
        private ObservableCollection<IVirtualButtonBoardButton> _firstRowRight;
        private ObservableCollection<IVirtualButtonBoardButton> _secondRowLeft;
        private ObservableCollection<IVirtualButtonBoardButton> _secondRowRight;
        private IVirtualButtonBoardService _virtualButtonBoardService;

        public VirtualButtonBoardViewModel(IAudioDeviceManager audioDeviceManager)
        {
            AudioDeviceManager = audioDeviceManager;
        }

        public IAudioDeviceManager AudioDeviceManager { get; }

        public IVirtualButtonBoardService VirtualButtonBoardService
        {
            get => _virtualButtonBoardService;
            private set => SetProperty(ref _virtualButtonBoardService, value);
        }

        public ObservableCollection<IVirtualButtonBoardButton> FirstRowLeft
        {
            get => _firstRowLeft;
            private set => SetProperty(ref _firstRowLeft, value);
        }

        public ObservableCollection<IVirtualButtonBoardButton> FirstRowRight
        {
            get => _firstRowRight;
            private set => SetProperty(ref _firstRowRight, value);
        }

        public ObservableCollection<IVirtualButtonBoardButton> SecondRowLeft
        {
            get => _secondRowLeft;
            private set => SetProperty(ref _secondRowLeft, value);
        }

        public ObservableCollection<IVirtualButtonBoardButton> SecondRowRight
        {
            get => _secondRowRight;
            private set => SetProperty(ref _secondRowRight, value);
        }

        /// <summary>
        /// Positions 0 to 5 go to FirstRowLeft, 6 to 11 to FirstRowRight, 12 to 17 to SecondRowLeft
        /// and 18 to 23 to SecondRowRight. Buttons past the 24th appear in no row. With fewer
        /// buttons, the later rows come out short or empty; with 14 buttons, for instance,
        /// SecondRowLeft holds two and SecondRowRight none.
        /// </summary>
        public void Init(IVirtualButtonBoardService virtualButtonBoardService)
        {
            VirtualButtonBoardService = virtualButtonBoardService;
            // Each row is a new collection filled from the service's list at this moment, so later
            // changes to that list do not reach the rows unless Init runs again.
            FirstRowLeft = new ObservableCollection<IVirtualButtonBoardButton>(VirtualButtonBoardService.Buttons.Take(6));
            FirstRowRight = new ObservableCollection<IVirtualButtonBoardButton>(VirtualButtonBoardService.Buttons.Skip(6).Take(6));
            SecondRowLeft = new ObservableCollection<IVirtualButtonBoardButton>(VirtualButtonBoardService.Buttons.Skip(12).Take(6));
            SecondRowRight = new ObservableCollection<IVirtualButtonBoardButton>(VirtualButtonBoardService.Buttons.Skip(18).Take(6));
        }
    }
}
