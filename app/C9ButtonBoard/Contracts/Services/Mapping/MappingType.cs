// Stands in for the kinds of key mapping that the button board code names.
namespace C9ButtonBoard.Contracts.Services.Mapping
{
    public enum MappingType
    {
        Empty,
        Function,
        GroupCode,
        Button,
        Extension,
        Park,
        PbxExtension,
        PbxSpeedDial,
        CdtExtension,
        CdtSpeedDial,
        CdtSpeedDialBoxOn,
        // The mapping service maps group keys as GroupCode and the standard mode reads a pressed
        // group key as Intercom: one value under both names.
        Intercom = GroupCode
    }
}
