using DrameNix.Common.DialPadState;
using DalbeDex.Common.Helpers;
using DalbeDex.Common.Models.Generic;
using DrameNix.Common.Pbx.Models;
using System;
using System.Collections.Generic;
using System.Threading;
using C9ButtonBoard.Contracts;
using DalbeDex.Common.Models;

namespace QuabeVia.Components.ButtonBoard.UsbNew
{
    /// <summary>
    /// This class can be used by different implementations of buttonboard devices.
    /// As they have different storage devices and sizes we need to isolate the
    /// model that is from the cost actual device the configuration of the buttonboard
    /// is stored in. The pure versions will keep this as an in memory calculated
    /// version of the storage.
    /// </summary>
    public class ButtonBoardButtonStorage : IButtonBoardButtonStorage
    {
        public bool IsMenuPressed { get; set; }
        public CancellationTokenSource MenuPressCancellationTokenSource { get; set; }
        public string CiscoString => "cisco";
        public bool IsCisco { get; set; }
        public bool IsPbxRegistered  { get; set; }
        public bool IsCdtRegistered  { get; set; }
        public bool Replaying { get; set; }
        public DateTime? ButtonPressTimeStamp  { get; set; }
        /// <summary>
        /// Both page counters start at 1, matching the 1-based page number used when converting key
        /// positions.
        /// </summary>
        public int CurrentPage  { get; set; } = 1;
        public int CurrentIndexPage  { get; set; } = 1;
        public string AdjustVolumeButtonC9Ref  { get; set; }
        public bool IsIntercomDnD  { get; set; }
        public bool IsC2CPrivacyOn  { get; set; }
        public bool IsIntercomDirectoryOpen  { get; set; }
        public string DisplayedDynamicIcm  { get; set; }
        public bool IsC2CDnD  { get; set; }
        public bool IsCloudHubConnected  { get; set; }
        public int MasterVolume  { get; set; }
        public IList<IPbxButtonBoardItem> Extensions { get; } = new List<IPbxButtonBoardItem>();
        public IList<IPbxButtonBoardItem> Contacts { get; } = new List<IPbxButtonBoardItem>();
        public IList<IDialPadItem> CdtSpeedDials { get; } = new List<IDialPadItem>();
        public IList<IAppearanceExtension<IAppearance>> CdtExtensions { get; } = new List<IAppearanceExtension<IAppearance>>();
        public IList<IPbxCallItem> ActiveCallModels { get; } = new List<IPbxCallItem>();
        public IList<IButtonBoardButton> CurrentButtons { get; } = new List<IButtonBoardButton>();
    }
}
