/*
 * Shared state for the board: paging position, menu-press state with its cancellation source,
 * registration and connection flags, feature toggles, master volume, and lists of extensions,
 * contacts, speed dials, active calls and the buttons now shown.
 */
using C9ButtonBoard.Contracts.Elements.Buttons;
using C9CallTypes.Pbx.Contracts;
using C9CallTypes.Pbx.Contracts.Services.ExtensionServices;
using DrameNix.Common.DialPadState;
using DrameNix.Contracts.Contacts;
using System;
using System.Collections.Generic;
using System.Threading;

namespace C9ButtonBoard.Contracts.Services
{
    public interface IButtonBoardButtonStorage
    {
        bool IsMenuPressed { get; set; }
        CancellationTokenSource MenuPressCancellationTokenSource { get; set; }
        string CiscoString { get; }
        /// <summary>
        /// CurrentPage and CurrentIndexPage are plain settable numbers; the paging math in
        /// ButtonBox starts page 1 at index 1, and page 0 would give -23.
        /// </summary>
        int CurrentPage { get; set; }
        int CurrentIndexPage { get; set; }
        bool IsCisco { get; set; }
        bool IsPbxRegistered { get; set; }
        string AdjustVolumeButtonC9Ref { get; set; }
        bool Replaying { get; set; }
        bool IsCdtRegistered { get; set; }
        /// <summary>
        /// Nullable, so a missing press time can be represented.
        /// </summary>
        DateTime? ButtonPressTimeStamp { get; set; }
        /// <summary>
        /// Collection properties are get-only, so callers change their contents in place rather
        /// than swapping in new lists.
        /// </summary>
        IList<IExtension> Extensions { get; }
        IList<IContactInfo> Contacts { get; }
        IList<IDialPadItem> CdtSpeedDials { get; }
        IList<IAppearanceExtension<IAppearance>> CdtExtensions { get; }
        IList<IPbxCallItem> ActiveCallModels { get; }
        IList<IButtonBoardButton> CurrentButtons { get; }
        bool IsIntercomDnD { get; set; }
        bool IsC2CPrivacyOn { get; set; }
        bool IsIntercomDirectoryOpen { get; set; }
        string DisplayedDynamicIcm { get; set; }
        bool IsC2CDnD { get; set; }
        bool IsCloudHubConnected { get; set; }
        int MasterVolume { get; set; }
    }
}
