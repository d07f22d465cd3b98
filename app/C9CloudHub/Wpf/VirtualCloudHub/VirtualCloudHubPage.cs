/*
 * View model for one page of the virtual hub. It holds two columns of eight buttons, eight row
 * displays, the latest page and banner packets, and three call-well commands. Button and call-well
 * indices are offset from the page index, so the two pages address different slots on the hub
 * service. Data also drives IsLogoPage, and every property setter raises change notification even
 * when the value is unchanged.
 */
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Device;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;
using Prism.Commands;
using Prism.Mvvm;
using IVirtualCloudHubDisplay = DrameNix.Common.DialPadState.CloudHub.IVirtualCloudHubDisplay;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace C9CloudHub.Wpf.VirtualCloudHub
{
    public class VirtualCloudHubPage : BindableBase, IVirtualCloudHubPage
    {
        private readonly ICloudHubDeviceController _device;
        private readonly ICloudHubService _cloudHubService;

        private PageUsbPacket? _data;
        private BannerUsbPacket? _banner;
        private bool _isLogoPage;

        public ObservableCollection<IVirtualCloudHubButton> Left { get; }
        public ObservableCollection<IVirtualCloudHubButton> Right { get; }
        

        public VirtualCloudHubPage(ICloudHubDeviceController device, ICloudHubService cloudHubService, int pageIndex)
        {
            _device = device;
            _cloudHubService = cloudHubService;

            Left = new ObservableCollection<IVirtualCloudHubButton>();
            Right = new ObservableCollection<IVirtualCloudHubButton>();

            // On page 0 the left column gets indices 0–7 and the right 8–15. On any other page
            // both are shifted by 16, so page 1 gets 16–23 and 24–31.
            for (var i = 0; i < 8; i++)
            {
                Left.Add(new VirtualCloudHubButton(device, cloudHubService, (uint) (i + (pageIndex == 0 ? 0 : 16))));
                Right.Add(new VirtualCloudHubButton(device, cloudHubService, (uint) (8 + i + (pageIndex == 0 ? 0 : 16))));
            }

            // Every slot starts as a duo display with its own row index 0–7. The service may later
            // swap a slot for a single-row display or back, depending on which packet type
            // arrives.
            Rows = new ObservableCollection<IVirtualCloudHubDisplay>
            {
                new VirtualCloudHubRowDuoDisplay(0),
                new VirtualCloudHubRowDuoDisplay(1),
                new VirtualCloudHubRowDuoDisplay(2),
                new VirtualCloudHubRowDuoDisplay(3),
                new VirtualCloudHubRowDuoDisplay(4),
                new VirtualCloudHubRowDuoDisplay(5),
                new VirtualCloudHubRowDuoDisplay(6),
                new VirtualCloudHubRowDuoDisplay(7)
            };

            PageIndex = pageIndex;
            // Each page owns three consecutive call-well indices: page 0 uses 0, 1 and 2, and page
            // 1 uses 3, 4 and 5.
            var pageStartIndex = pageIndex * 3;

            // Each command sends a Context press to the hub service for this page's call-well
            // slot. The key state is taken from the parameter's IsKeyDown, so both the press and
            // the release are forwarded.
            LeftCallWellButtonCommand = new DelegateCommand<VirtualCloudHubButtonCommandParameter>(p => { cloudHubService.PressButton(device, ButtonType.Context, p.IsKeyDown, (uint) pageStartIndex); }
            );

            MiddleCallWellButtonCommand = new DelegateCommand<VirtualCloudHubButtonCommandParameter>(p => { cloudHubService.PressButton(device, ButtonType.Context, p.IsKeyDown, (uint) (pageStartIndex + 1)); }
            );

            RightCallWellButtonCommand = new DelegateCommand<VirtualCloudHubButtonCommandParameter>(p => { cloudHubService.PressButton(device, ButtonType.Context, p.IsKeyDown, (uint) (pageStartIndex + 2)); }
            );
        }

        public int PageIndex { get; }

        public ObservableCollection<IVirtualCloudHubDisplay> Rows { get; set; }

        /// <summary>
        /// Set from Data whenever that changes, and bindable on its own.
        /// </summary>
        public bool IsLogoPage
        {
            get => _isLogoPage;
            set
            {
                _isLogoPage = value;
                RaisePropertyChanged();
            }
        }

        public PageUsbPacket? Data
        {
            get => _data;
            set
            {
                _data = value;
                // A packet with PageNumber 0 marks the logo page. A null packet clears the flag.
                if (_data.HasValue)
                    IsLogoPage = _data.Value.PageNumber == 0;
                else
                    IsLogoPage = false;

                // Listeners receive the IsLogoPage change before the Data change.
                RaisePropertyChanged();
            }
        }

        public BannerUsbPacket? Banner
        {
            get => _banner;
            set
            {
                _banner = value;
                RaisePropertyChanged();
            }
        }

        public ICommand LeftCallWellButtonCommand { get; }
        public ICommand MiddleCallWellButtonCommand { get; }
        public ICommand RightCallWellButtonCommand { get; }
    }
}
