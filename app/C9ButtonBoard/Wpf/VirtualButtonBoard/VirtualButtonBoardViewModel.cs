/*
 * View model for the virtual button board that splits the service's button sequence into four
 * fixed rows of up to six buttons for display. Init must be called first. Until then the service
 * and all four row collections are null. Each collection copies the service's buttons at the time
 * of the call, so later changes to the service's button list are not reflected unless Init runs
 * again.
 */
using System.Collections.ObjectModel;
using System.Linq;
using DrameNix.Common.Components.Audio;
using Prism.Mvvm;

namespace C9ButtonBoard.Wpf.VirtualButtonBoard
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
        /// Slices by position: items 0 to 5, 6 to 11, 12 to 17 and 18 to 23. Buttons past the 24th
        /// are not placed in any row. With 20 buttons the rows hold 6, 6, 6 and 2. With fewer than
        /// 7, only FirstRowLeft has items and the others are empty.
        /// </summary>
        public void Init(IVirtualButtonBoardService virtualButtonBoardService)
        {
            VirtualButtonBoardService = virtualButtonBoardService;
            FirstRowLeft = new ObservableCollection<IVirtualButtonBoardButton>(VirtualButtonBoardService.Buttons.Take(6));
            FirstRowRight = new ObservableCollection<IVirtualButtonBoardButton>(VirtualButtonBoardService.Buttons.Skip(6).Take(6));
            SecondRowLeft = new ObservableCollection<IVirtualButtonBoardButton>(VirtualButtonBoardService.Buttons.Skip(12).Take(6));
            SecondRowRight = new ObservableCollection<IVirtualButtonBoardButton>(VirtualButtonBoardService.Buttons.Skip(18).Take(6));
        }
    }
}
