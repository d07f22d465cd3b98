namespace C9ButtonBoard.Contracts
{
    using System;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using System.Threading;

    using MineTra.Contracts;
    using DalbeDex.Common.Models;
    using DrameNix.Common.DialPadState;
    using DrameNix.Common.Frame.Contracts;
    using DrameNix.Common.Pbx.Models;
    using DrameNix.Contracts;
    using C9StateMachine;
    using C9UsbLibrary.Universal;
    using System.Diagnostics.CodeAnalysis;
    using System.Collections.ObjectModel;
    using C9CallTypes.Group.Contracts;

    /// <summary>
    /// Modes of operation for button board
    /// </summary>
    public enum ButtonBoardMode
    {
        /// <summary>
        /// The numeric values are explicit; keep them stable if they are stored or compared as
        /// integers.
        /// </summary>
        Standard = 0,
        Menu = 1,
        AdjustVolume = 2,
        Silence = 3,
        Index = 4,
        MuteC2C = 5,
        RingDownPrivacy = 6
    }

    public interface IButtonBoardButtonStorage
    {
        bool IsMenuPressed { get; set; }

        CancellationTokenSource MenuPressCancellationTokenSource { get; set; }

        string CiscoString { get; }

        /// <summary>
        /// Page numbers are 1-based, matching ButtonBox.StartIndex.
        /// </summary>
        int CurrentPage { get; set; }

        int CurrentIndexPage { get; set; }

        bool IsCisco { get; set; }

        bool IsPbxRegistered { get; set; }

        string AdjustVolumeButtonC9Ref { get; set; }

        bool Replaying { get; set; }

        bool IsCdtRegistered { get; set; }

        DateTime? ButtonPressTimeStamp { get; set; }

        IList<IPbxButtonBoardItem> Extensions { get; }

        IList<IPbxButtonBoardItem> Contacts { get; }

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

    /// <summary>
    /// mapping service be board index and entity id and determines the current state of the relative lamp color.
    /// A bidirectional collection provides functionality for searching for selected index in BB or an id on the PC
    /// Collection is initialized in constructor, but deliberately not populated.
    /// </summary>
    public interface IButtonBoardMappingService
    {
        /// <summary>
        /// Gets the dictionary of BB custom name and its associated red indication C9Ref(s)
        /// </summary>
        IDictionary<string, string> ButtonBoardCustomLabelMapping { get; }

        /// <summary>
        /// Gets BB index(s) by entity id
        /// </summary>
        /// <param name="id">Entity id</param>
        /// <returns>Iterator of index int</returns>
        IEnumerable<int> GetIndexesById(string id);

        /// <summary>
        /// Gets entity by BB index
        /// </summary>
        /// <param name="index">BB index</param>
        /// <returns>Entity id</returns>
        string GetIdByIndex(int index);

        /// <summary>
        /// Maps group functions to buttons. This mapping is intended to be manual configuration.
        /// For security reasons this number is limited to 4 to save accidental calls or master volume
        /// </summary>
        /// <param name="groups">Group functions</param>
        void MapGroups(IList<IGroupDialPadItem> groups);

        /// <summary>
        /// Maps space-saving function buttons
        /// </summary>
        void MapFunctions();

        /// <summary>
        /// Maps buttons.This mapping is intended to be manual configuration.
        /// Under normal circumstances calls to each 
        /// <see cref="MapButtons(IEnumerable{IButtonDialPadItem})"/> method completely replaces the mapped buttons.
        /// </summary>
        /// <param name="buttons">List of buttons</param>
        void MapButtons(IEnumerable<IButtonDialPadItem> buttons);

        /// <summary>
        /// Maps PBX call items to buttons. This mapping is intended to be automatic, i.e. based on contacts.
        /// Under normal circumstances calls to each 
        /// <see cref="MapPbxItems(IList{IPbxButtonBoardItem},IList{IPbxButtonBoardItem})"/> method completely replaces the mapped items.
        /// </summary>
        /// <param name="contacts">Main contacts</param>
        /// <param name="extensions">Extension numbers</param>
        void MapPbxItems(IList<IPbxButtonBoardItem> contacts, IList<IPbxButtonBoardItem> extensions);

        /// <summary>
        /// Maps CDT Appearances and SpeedDials to board. This mapping is intended to be automatic, i.e. based on 
        /// INSG config, but can be stored manually
        /// Under normal circumstances calls to each 
        /// <see cref="MapCdtItems"/> method completely replaces the mapped items.
        /// </summary>
        void MapCdtItems(
            IList<IDialPadItem> speedDials,
            IList<IAppearanceExtension<IAppearance>> extensions);

        /// <summary>
        /// Box-on buttons are tied to an existing speed dial, and removal takes the same pair.
        /// </summary>
        void AddCdtBoxOn(IDialPadItem boxOnItem, IDialPadItem existingSpeedDial);

        void RemoveCdtBoxOn(IDialPadItem existingBoxOnItem, IDialPadItem speedDial);

        void AddCdtSpeedDials(IList<IDialPadItem> speedDials);

        /// <summary>
        /// Collection of mapped indexes
        /// </summary>
        IDictionary<int, IMapping> Mappings { get; }

        /// <summary>
        /// populates the mappings for adhoc usage
        /// </summary>
        void Sync();

        /// <summary>
        /// Does C9Ref have any button mappings
        /// </summary>
        /// <param name="c9ref">button board item id</param>
        /// <returns>true if any mapped</returns>
        bool IsButtonMapped(string c9ref);

        /// <summary>
        /// Is mapped button displayed on given page
        /// </summary>
        /// <param name="c9ref">mapped button</param>
        /// <param name="pageNumber">page to test if mapped button is displayed there</param>
        /// <returns>true if mapped button is on current page</returns>
        bool IsOnTheCurrentPage(string c9ref, int pageNumber);

        /// <summary>
        /// provides mapped live info for traders
        /// </summary>
        /// <param name="stateService">live stateServiceB</param>
        /// <returns>shallow copy of mapped live info keyed by mapping c9ref, never shared between threads</returns>
        IDictionary<string, ITraderButtonStateCache> GetAllTraderMappedCaches(IButtonStateService stateService);

        /// <summary>
        /// parent button board service may wish to asynchronously progress buttons of type index
        /// </summary>
        /// <returns>iterator of index buttons for implementing buttonboard service</returns>
        IEnumerable<IButtonBoardButton> GenerateIndexButtons(IButtonBoardService buttonBoardService);

        /// <summary>
        /// adhoc functionality: creates a adhoc mapping for the given output device for whom
        /// it would be advantageous to monitor the attendant's talk back channel. Causes a Sync!
        /// </summary>
        /// <param name="c9ref">device board item id</param>
        void AddAdhocIntercom(string c9ref);

        /// <summary>
        /// adhoc functionality: within a trading day traders may eventually wish to remove an
        /// adhoc intercom mapping. Causes a Sync! 
        /// </summary>
        /// <param name="c9ref">device board item id</param>
        void RemoveAdhocIntercom(string c9ref);

        IEnumerable<int> GetAllSpeedDialPositionByContactId(string id);

        bool IsDynamicIcm(string c9Ref);

        IEnumerable<string> GetAllDynamicIcmC9refs();
    }

    /// <summary>
    /// encapsulates button press and refresh behaviours
    /// </summary>
    public interface IButtonBoardButton
    {
        /// <summary>
        /// Gets the type of the button
        /// </summary>
        ButtonType ButtonType { get; }

        /// <summary>
        /// Gets the current button mapping
        /// </summary>
        IMapping Mapping { get; }

        /// <summary>
        /// Instructs the button to refresh itself
        /// </summary>
        /// <param name="mode">The mode in which to refresh.</param>
        void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode);

        /// <summary>
        /// Handles a press or release of the button
        /// </summary>
        /// <param name="mode">The current mode.</param>
        void OnButtonPressed(IButtonBoardService buttonBoardService, IButtonBoardMode mode, bool isKeyDown);

        /// <summary>
        /// Initializes the specified mapping.
        /// </summary>
        /// <param name="mapping">The mapping.</param>
        IButtonBoardButton Initialize(IMapping mapping);
    }

    /// <summary>
    /// Owns the device connection; Open reports success, and Dispose is expected to release it.
    /// </summary>
    public interface IButtonBoardContext : IDisposable
    {
        /// <summary>
        /// Gets the name of the initialized device.
        /// </summary>
        string InitializedDeviceName { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is connected.
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Occurs when device is initialized .
        /// </summary>
        event Action<string> DeviceInitialized;

        /// <summary>
        /// Called when a device has been conected or disconnected.
        /// </summary>
        /// <param name="deviceInfo">The device information.</param>
        /// <param name="isAdded">if set to <c>true</c> [is added] otherwise <c>[is removed]</c>.</param>
        void OnDeviceChanged(DeviceInfo deviceInfo, out bool isAdded);

        void Close();

        bool Open();
    }

    /// <summary>
    /// This service concerns visibility, coordination of pbx and mappings
    /// </summary>
    public interface IButtonBoardManager
    {
        /// <summary>
        /// Gets a value indicating whether is Pbx service initialized.
        /// </summary>
        /// <value>
        /// <c>true</c> if [Pbx initialized]; otherwise, <c>false</c>.
        /// </value>
        bool PbxInitialized { get; }

        /// <summary>
        /// sets up using pbx data into button context
        /// </summary>
        /// <param name="contacts">pbx contacts</param>
        /// <param name="extentions">pbx extentions</param>
        void Setup(IList<IPbxButtonBoardItem> contacts, IList<IPbxButtonBoardItem> extentions);

        /// <summary>
        /// clears context
        /// </summary>
        void TearDown();
    }
}
