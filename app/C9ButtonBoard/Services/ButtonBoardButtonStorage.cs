/*
 * Holds the button board's shared, mutable state for other services to read and change: PBX and
 * cloud dial tone registration flags, privacy and do-not-disturb toggles, paging position, master
 * volume, and lists of extensions, contacts, speed dials, call items and current buttons. It
 * contains no logic. Each list is created once and has no setter, so callers change its contents
 * in place and never replace it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using C9ButtonBoard.Contracts.Elements.Buttons;
using C9ButtonBoard.Contracts.Services;
using C9CallTypes.CloudDialTone.Contracts;
using DrameNix.Common.DialPadState;
using C9CallTypes.Pbx.Contracts;
using C9CallTypes.Pbx.Contracts.Services.ExtensionServices;
using DrameNix.Contracts.Contacts;

namespace C9ButtonBoard.Services {
    public class ButtonBoardButtonStorage : IButtonBoardButtonStorage {
        public bool IsMenuPressed { get; set; }
        /// <summary>
        /// Has no initial value, so it stays null until something assigns it.
        /// </summary>
        public CancellationTokenSource MenuPressCancellationTokenSource { get; set; }
        /// <summary>
        /// Expression-bodied and without a setter, so it always returns the same lowercase text.
        /// </summary>
        public string CiscoString => "cisco";
        public bool IsCisco { get; set; }
        public bool IsPbxRegistered { get; set; }
        public bool IsCdtRegistered { get; set; }
        public bool Replaying { get; set; }
        public DateTime? ButtonPressTimeStamp { get; set; }
        public string AdjustVolumeButtonC9Ref { get; set; }
        public bool IsIntercomDnD { get; set; }
        public bool IsC2CPrivacyOn { get; set; }
        public bool IsIntercomDirectoryOpen { get; set; }
        public string DisplayedDynamicIcm { get; set; }
        public bool IsC2CDnD { get; set; }
        public bool IsCloudHubConnected { get; set; }
        public int MasterVolume { get; set; }
        /// <summary>
        /// Both page counters start at 1, not 0.
        /// </summary>
        public int CurrentPage { get; set; } = 1;
        public int CurrentIndexPage { get; set; } = 1;
        public IList<IExtension> Extensions { get; } = new List<IExtension>();
        public IList<IContactInfo> Contacts { get; } = new List<IContactInfo>();
        public IList<IDialPadItem> CdtSpeedDials { get; } = new List<IDialPadItem>();
        public IList<IAppearanceExtension<IAppearance>> CdtExtensions { get; } = new List<IAppearanceExtension<IAppearance>>();
        public IList<IPbxCallItem> ActiveCallModels { get; } = new List<IPbxCallItem>();
        public IList<IButtonBoardButton> CurrentButtons { get; } = new List<IButtonBoardButton>();
    }
}
