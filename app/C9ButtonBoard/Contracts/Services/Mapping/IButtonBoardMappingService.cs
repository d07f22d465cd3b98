// Stands in for the key mapping contract of the button board; its members are those of
// ButtonBoardMappingService (012) that the parts call.
using System.Collections.Generic;
using C9ButtonBoard.Contracts.Elements.Buttons;
using C9ButtonBoard.Contracts.Elements.Buttons.Cache;
using C9ButtonBoard.Contracts.Services.States;
using C9CallTypes.Group.Contracts;
using C9CallTypes.Pbx.Contracts.Services.ExtensionServices;
using DrameNix.Common.DialPadState;
using DrameNix.Contracts.Contacts;

namespace C9ButtonBoard.Contracts.Services.Mapping
{
    /// <summary>
    /// Two-way map between board indexes and the ids of the items placed on them, built from the
    /// saved board configuration.
    /// </summary>
    public interface IButtonBoardMappingService
    {
        IDictionary<string, string> ButtonBoardCustomLabelMapping { get; }
        IDictionary<int, IMapping> Mappings { get; }
        IEnumerable<int> GetIndexesById(string id);
        string GetIdByIndex(int index);
        void MapGroups(IList<IGroupDialPadItem> groups);
        void MapFunctions();
        void MapButtons(IEnumerable<IButtonDialPadItem> buttons);
        void MapPbxItems(IList<IContactInfo> contacts, IList<IExtension> extensions);
        void MapCdtItems(IList<IDialPadItem> speedDials, IList<IAppearanceExtension<IAppearance>> extensions);
        void AddCdtBoxOn(IDialPadItem boxOnItem, IDialPadItem existingSpeedDial);
        void RemoveCdtBoxOn(IDialPadItem existingBoxOnItem, IDialPadItem speedDial);
        void AddCdtSpeedDials(IList<IDialPadItem> speedDials);
        /// <summary>
        /// Rebuilds the raw id-to-index table from the saved configuration; the Map methods fill
        /// Mappings from it.
        /// </summary>
        void Sync();
        bool IsButtonMapped(string c9ref);
        bool IsOnTheCurrentPage(string c9ref, int pageNumber);
        IDictionary<string, ITraderButtonStateCache> GetAllTraderMappedCaches(IButtonStateService stateService);
        IEnumerable<IButtonBoardButton> GenerateIndexButtons(IButtonBoardService buttonBoardService);
        void AddAdhocIntercom(string c9ref);
        void RemoveAdhocIntercom(string c9ref);
        IEnumerable<int> GetAllSpeedDialPositionByContactId(string id);
        bool IsDynamicIcm(string c9Ref);
        IEnumerable<string> GetAllDynamicIcmC9refs();
    }
}
